/*
 * Reads android.os.Build.VERSION.SDK_INT through JNI, returns the device's API level as an int and
 * disposes the class handle afterwards.
 */
using UnityEngine;

namespace BRIBEVEL.Kart.Utils
{
    public class AndroidVersionGetter
    {
        public static int SdkVersion()
        {
            int sdkVersion;
            using (var version = new AndroidJavaClass("android.os.Build$VERSION"))
            {
                sdkVersion = version.GetStatic<int>("SDK_INT");
            }

            return sdkVersion;
        }
    }
}
