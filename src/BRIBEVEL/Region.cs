/*
 * Keeps the region code, language code and time zone, fetched from the same Java helper class.
 * They are refreshed when the component wakes and on every OnApplicationPause call. Unity makes
 * that call both when pausing and when resuming, so settings changed while the app was in the
 * background are picked up on return.
 */
using UnityEngine;

namespace BRIBEVEL
{
    // Singleton wrapper to retrieve region code, language code and time zone
    public class Region : AutoCreateSingleton<Region>
    {
        private string timeZone;
        private string id;
        private string locale;       

        public static string Locale
        {
            get { return Instance.locale; }
        }

        public static string Id
        {
            get { return Instance.id; }
        }

        public static string TimeZone
        {
            get { return Instance.timeZone; }
        }

        private void Awake()
        {
            UpdateInfo();
        }

        void OnApplicationPause(bool pausing)
        {
            UpdateInfo();
        }

        private static void UpdateInfo()
        {
            using (var plugin = new AndroidJavaClass("com.bribevel.libs.core.DeviceInfoRetriever"))
            {
                Instance.id = plugin.CallStatic<string>("getRegionCode");
                Instance.locale = plugin.CallStatic<string>("getLanguageCode");
                Instance.timeZone = plugin.CallStatic<string>("getRegionTimezone");
            }
        }
    }
}
