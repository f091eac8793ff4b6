/*
 * Sends monitoring events to a native Android wrapper class. On the first call outside the editor
 * it creates the Java class handle and calls its Init once. Each event's string parameters are
 * then converted into a Java HashMap and sent.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


namespace BRIBEVEL.Modules.MonitoringModule
{
    public static class MonitoringAndroidBinding
    {
        #region Properties
        
        private static AndroidJavaClass MonitoringWrapper;
        
        #endregion
        
        public static void LogEvent(string eventId, IDictionary<string, string> parameters)
        {
            if (Application.isEditor) return;
            
            // Initialization happens lazily here, so Init runs exactly once, before the first
            // send.
            if (MonitoringWrapper == null)
            {
                MonitoringWrapper = new AndroidJavaClass("com.bribevel.libs.monitoring.unity.MonitoringWrapper");
                MonitoringWrapper.CallStatic("Init");
            }
            
            MonitoringWrapper.CallStatic("send", eventId, AndroidUtils.HashMapFromDictionary(parameters.ToDictionary(pair => pair.Key, pair => (object)pair.Value)));
        }
    }
}
