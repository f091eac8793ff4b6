using System.Collections.Generic;

namespace BRIBEVEL.Modules.AnalyticsModule
{
    /// <summary>
    /// One analytics backend; AnalyticsData chooses which ones get the game's events.
    /// </summary>
    public interface IAnalyticsLogger
    {
        void LogEvent(string eventId, Dictionary<string, object> parameters = null, bool timed = false);
    }
}
