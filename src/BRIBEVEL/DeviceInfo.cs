/*
 * Reads the device model, OS version and a rooted flag by calling static methods on a Java helper
 * class. This happens once, in the static constructor that runs when any property is first
 * accessed. In the editor no call is made, and the properties stay null and false.
 */
using UnityEngine;

namespace BRIBEVEL
{
    // Static wrapper to retrieve device info
    public static class DeviceInfo
    {
        public static string Model { get; private set; }
        public static string SystemVersion { get; private set; }
        public static bool IsRooted { get; private set; }

        static DeviceInfo()
        {
            if (!Application.isEditor)
            {
                using (AndroidJavaClass aJavaObject = new AndroidJavaClass ("com.bribevel.libs.core.DeviceInfoRetriever"))
                {
                    Model = aJavaObject.CallStatic<string>("getDeviceModel");
                    SystemVersion = aJavaObject.CallStatic<string>("getSystemVersion");
                    IsRooted = aJavaObject.CallStatic<bool>("isRooted");
                }
            }
        }
    }
}
