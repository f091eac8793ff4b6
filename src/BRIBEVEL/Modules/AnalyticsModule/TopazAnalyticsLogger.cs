/*
 * Bridges analytics to a native Android library through JNI. Initialize builds the wrapper class
 * handle that LogEvent, SetHeaderModifier and the install and session properties all call into. In
 * the editor, Initialize stops before creating that handle, every property returns a fixed default
 * and LogEvent does nothing. On device, Initialize must run before SetHeaderModifier or any
 * property, because they dereference the handle and the header map that it creates. Headers build
 * up in one dictionary, and the whole dictionary is resent on each change.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BRIBEVEL.Modules.AnalyticsModule
{

    public class TopazAnalyticsLogger : ITopaz, IAnalyticsLogger
    {
        /// <summary>
        /// This stays null until Initialize runs on device, and LogEvent uses that as its not-ready
        /// check.
        /// </summary>
        private AndroidJavaClass topaz;
        private Dictionary<string, object> headerModifier;

        public void LogEvent(string eventId, Dictionary<string, object> parameters = null, bool timed = false)
        {
            // The native call gets an empty map rather than null.
            if (parameters == null)
            {
                parameters = new Dictionary<string, object>();
            }

            if (topaz == null)
                return;

            // The Java HashMap wrapper is disposed right after the call, which releases its JNI
            // reference.
            using (AndroidJavaObject dictParams = AndroidUtils.HashMapFromDictionary(parameters))
            {
                topaz.CallStatic("LogEvent", eventId, dictParams, timed);
            }
        }

        public void Initialize()
        {
            // A missing key is only logged, and initialization still goes on with it.
            if (string.IsNullOrEmpty(AnalyticsData.Key))
            {
                Debug.LogError("Analytics: No flurry Key provided!");
            }

            if (Application.isEditor)
            {
                return;
            }

            // GDPR helper setup runs before the native analytics wrapper is created and
            // initialized.
            GDPRHelper.Initialize();

            headerModifier = new Dictionary<string, object>();

            using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            using (AndroidJavaObject currentActivity = jc.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                topaz = new AndroidJavaClass("com.bribevel.libs.analytics.unity.AnalyticsWrapper");
                topaz.CallStatic("Init", currentActivity, AnalyticsData.Key, Debug.isDebugBuild);
            }
        }

        public void SetHeaderModifier(string key, string value)
        {
            if (Application.isEditor)
            {
                return;
            }

            // Empty keys are ignored, and a repeated key overwrites its value. After ("a","1") and
            // then ("b","2"), the native side receives {a:1, b:2}.
            if (!string.IsNullOrEmpty(key))
            {
                this.headerModifier[key] = value;
                topaz.CallStatic("SetHeader", AndroidUtils.HashMapFromDictionary(this.headerModifier));
            }
        }

        public string AdId {
            get
            {
                string adId = string.Empty;

                // Reads the advertising id from a separate native helper class and passes the
                // current activity as context; the editor gets an empty string.
                if (!Application.isEditor)
                {
                    using (AndroidJavaClass pluginClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
                    using (AndroidJavaObject context = pluginClass.GetStatic<AndroidJavaObject>("currentActivity"))
                    using (AndroidJavaClass infoRetriever = new AndroidJavaClass("com.bribevel.libs.analytics.AnalyticsInfoRetriever"))
                    {
                        adId = infoRetriever.CallStatic<string>("getAdvertisingId", context);
                    }
                }

                return adId;
            }
        }

        public bool IsFirstSession
        {
            get
            {
                if (Application.isEditor)
                {
                    return false;
                }

                return topaz.CallStatic<bool>("IsFirstRun");
            }
        }

        public string ActivationDate
        {
            get
            {
                if (Application.isEditor)
                {
                    return string.Empty;
                }

                return topaz.CallStatic<string>("GetActivationDate");
            }
        }

        public bool IsReinstall
        {
            get
            {
                if (Application.isEditor)
                {
                    return false;
                }

                return topaz.CallStatic<bool>("IsReinstall");
            }
        }
        public int NumSessions
        {
            get
            {
                if (Application.isEditor)
                {
                    return 0;
                }

                return topaz.CallStatic<int>("GetSessionCount");
            }
        }

        public string FirstInstallId
        {
            get
            {
                if (Application.isEditor)
                {
                    return string.Empty;
                }

                return topaz.CallStatic<string>("GetFirstInstallId");
            }
        }

        public string FirstInstallAppVersion
        {
            get
            {
                if (Application.isEditor)
                {
                    return string.Empty;
                }

                // The native version is an int, so 42 is returned as the string "42".
                return topaz.CallStatic<int>("GetFirstInstallAppVersion").ToString();
            }
        }
    }
}
