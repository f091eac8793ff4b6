// Stands in for the Adjust SDK v4 for Unity (com.adjust.sdk): prints what it would send.
using UnityEngine;

namespace com.adjust.sdk
{
    public enum AdjustEnvironment
    {
        Production,
    }

    public enum AdjustLogLevel
    {
        Suppress,
    }

    public class AdjustConfig
    {
        internal readonly string appToken;
        internal readonly AdjustEnvironment environment;

        public AdjustConfig(string appToken, AdjustEnvironment environment)
        {
            this.appToken = appToken;
            this.environment = environment;
        }

        /// <summary>
        /// The level is dropped in this stub; the real AdjustConfig applies it to the SDK's own
        /// logging.
        /// </summary>
        public void setLogLevel(AdjustLogLevel logLevel)
        {
        }
    }

    public class AdjustEvent
    {
        internal readonly string eventToken;

        public AdjustEvent(string eventToken)
        {
            this.eventToken = eventToken;
        }
    }

    public class Adjust
    {
        public static void start(AdjustConfig adjustConfig)
        {
            Debug.Log("Adjust: start app " + adjustConfig.appToken + " (" + adjustConfig.environment + ")");
        }

        public static void trackEvent(AdjustEvent adjustEvent)
        {
            Debug.Log("Adjust: event " + adjustEvent.eventToken);
        }
    }
}
