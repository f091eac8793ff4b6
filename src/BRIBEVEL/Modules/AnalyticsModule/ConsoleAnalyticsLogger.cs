/*
 * Writes analytics events to the Unity console instead of sending them to a service, with one
 * parameter per line.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace BRIBEVEL.Modules.AnalyticsModule
{
    public class ConsoleAnalyticsLogger : IAnalyticsLogger
    {

        public void LogEvent(string eventId, Dictionary<string, object> parameters = null, bool timed = false)
        {
            // For eventId "win", timed false and {level: 3}, this prints "Event: win - Timed:
            // False" and then "Params: level: 3".
            Debug.Log("Event: " + eventId+ " - Timed: " + timed + "\nParams: " + DictionaryToString(parameters));
        }

        private string DictionaryToString(Dictionary<string, object> dictionary)
        {
            var stringBuilder = new StringBuilder();
            // Null parameters give an empty string rather than an exception.
            if (dictionary != null)
            {
                foreach (var pair in dictionary)
                {
                    stringBuilder.AppendLine(pair.Key + ": " + pair.Value);
                }
            }

            return stringBuilder.ToString();
        }
    }
}
