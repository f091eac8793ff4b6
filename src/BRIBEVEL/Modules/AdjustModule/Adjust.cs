/*
 * Starts the Adjust SDK by itself when the game loads, in production mode with logging suppressed
 * and the token from AdjustData. It then forwards events to the SDK by id.
 */
using com.adjust.sdk;
using UnityEngine;

namespace BRIBEVEL.Modules.AdjustModule
{
    public static class Adjust
    {
        /// <summary>
        /// Unity runs this once after the first scene loads, and no scene object is needed.
        /// </summary>
        [RuntimeInitializeOnLoadMethod]
        private static void RuntimeInitializeOnLoadMethod()
        {
            Initialize();
        }

        private static void Initialize()
        {
            AdjustEnvironment environment = AdjustEnvironment.Production;
            AdjustLogLevel logLevel = AdjustLogLevel.Suppress; 
            AdjustConfig adjustConfig = new AdjustConfig(AdjustData.Token, environment);
            adjustConfig.setLogLevel(logLevel);
            com.adjust.sdk.Adjust.start(adjustConfig);
        }

        public static void LogEvent(string eventId)
        {
            com.adjust.sdk.Adjust.trackEvent(new AdjustEvent(eventId));
        }
    }
}
