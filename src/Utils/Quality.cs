/*
 * Sets the target frame rate to 30 and picks a quality level from the Android API level, read
 * through AndroidJavaClass. API 26 and above gets level 5, API 24–25 gets level 4, and anything
 * older gets level 3. These levels are indexes into the project's quality settings list, and
 * passing true also applies the expensive changes.
 */
using UnityEngine;

namespace BRIBEVEL.Kart.Utils
{
    public static class Quality
    {
        public static void Setup()
        {
            Application.targetFrameRate = 30;
            using (var version = new AndroidJavaClass("android.os.Build$VERSION"))
            {
                int apiLevel = version.GetStatic<int>("SDK_INT");

                if (apiLevel >= 27)
                {
                    QualitySettings.SetQualityLevel(5, true);
                }
                else if (apiLevel >= 26)
                {
                    QualitySettings.SetQualityLevel(5, true);
                }
                else if (apiLevel >= 24)
                {
                    QualitySettings.SetQualityLevel(4, true);
                }
                else
                {
                    QualitySettings.SetQualityLevel(3, true);
                }
            }
        }
    }
}
