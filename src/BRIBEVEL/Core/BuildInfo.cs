/*
 * Loads the BuildInfo text resource once when the component wakes and parses it into
 * BuildInfoData. It also uses PlayerPrefs to record which build number ran last time. The static
 * properties read through Instance and fall back to empty or false when the resource was missing
 * and data stayed null.
 */
using System.Text;
using UnityEngine;

namespace BRIBEVEL.Core
{
    public class BuildInfo : AutoCreateManager<BuildInfo>
    {
        private BuildInfoData data = null;

        private const string _buildInfoDataFileName = "BuildInfo";

        public static BuildInfoData Data
        {
            get
            {
                return Instance.data;
            }
        }

        void Awake()
        {
            base.Awake();

            var resource = Resources.Load(_buildInfoDataFileName) as TextAsset;
            if (resource != null)
            {
                data = new BuildInfoData(resource.text);                
                Debug.Log(data);
                // The previous value must be read before it is overwritten below. With a stored
                // "41" and a resource build of "42", LastRunBuildNumber becomes "41", and the next
                // launch reads "42".
                LastRunBuildNumber = PlayerPrefs.GetString("LastRunBuildNumber", "");
                Debug.Log("Last run build number: " + LastRunBuildNumber);
                PlayerPrefs.SetString("LastRunBuildNumber", data.BuildNumber);
                PlayerPrefs.Save();
            }
        }

        public static bool HasBuildNumberChanged
        {
            get
            {                
                // This is also true on a first run, because LastRunBuildNumber then defaults to an
                // empty string.
                return (Data != null) ? Data.BuildNumber != LastRunBuildNumber : false;
            }
        }

        public static string LastRunBuildNumber  { get; private set; }


        public static string BuildNumber
        {
            get
            {
                return (Data != null) ? Data.BuildNumber : "";
            }
        }

        public static string AppVersion
        {
            get
            {
                string appVersion = string.Empty;
                if (Data != null)
                {
                    appVersion = Data.AppVersion;
                }
                return appVersion;
            }
        }
    }
}
