using System;
using System.Collections.Generic;
using System.Globalization;

namespace BRIBEVEL.Kart.Utils
{
    public static class TimeFormatter
    {
        /// <summary>
        /// Reads an ISO-8601 date such as "2020-01-31T10:00:00Z" as UTC; null or empty gives
        /// DateTime.MinValue.
        /// </summary>
        public static DateTime ParseStringDate(string date)
        {
            if (string.IsNullOrEmpty(date))
            {
                return DateTime.MinValue;
            }

            return DateTime.Parse(date, CultureInfo.InvariantCulture,
                DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
        }

        /// <summary>
        /// The time left until an epoch timestamp in seconds, e.g. "1h 5m"; "0s" once it has passed.
        /// </summary>
        public static string FormatDuration(long epochSeconds)
        {
            return (DateTimeExtensions.FromEpoch(epochSeconds) - AppDateTime.UtcNow).ToAbbreviatedString(2);
        }

        /// <summary>
        /// A race time in seconds as minutes, seconds and milliseconds: 83.5 gives "01:23.500".
        /// </summary>
        public static string FormatTime(float seconds)
        {
            var time = TimeSpan.FromSeconds(seconds);
            return $"{(int)time.TotalMinutes:00}:{time.Seconds:00}.{time.Milliseconds:000}";
        }

        /// <summary>
        /// The largest non-zero parts of the span, at most maxParts of them: "2d 3h 4m" for
        /// maxParts 3; a span of zero or less gives "0s".
        /// </summary>
        public static string ToAbbreviatedString(this TimeSpan timeSpan, int maxParts)
        {
            var parts = new List<string>();
            if (timeSpan > TimeSpan.Zero)
            {
                var values = new[] { timeSpan.Days, timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds };
                var units = new[] { "d", "h", "m", "s" };
                for (var i = 0; i < values.Length && parts.Count < maxParts; i++)
                {
                    if (values[i] > 0)
                    {
                        parts.Add(values[i] + units[i]);
                    }
                }
            }

            return parts.Count > 0 ? string.Join(" ", parts) : "0s";
        }
    }
}
