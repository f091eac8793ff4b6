using System.Collections.Generic;
using BRIBEVEL.Modules.MonitoringModule;

namespace BRIBEVEL.Modules
{
    /// <summary>
    /// Sends one module's health events to the monitoring service, tagged with the module's name.
    /// </summary>
    public class Monitor
    {
        private readonly string moduleName;

        public Monitor(string moduleName)
        {
            this.moduleName = moduleName;
        }

        public void LogEvent(string eventId, IDictionary<string, string> parameters = null)
        {
            var tagged = parameters == null ? new Dictionary<string, string>() : new Dictionary<string, string>(parameters);
            tagged["module"] = moduleName;
            MonitoringAndroidBinding.LogEvent(eventId, tagged);
        }
    }
}
