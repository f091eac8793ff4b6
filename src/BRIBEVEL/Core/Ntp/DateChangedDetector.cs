using System;
using System.Globalization;
using UnityEngine;

namespace BRIBEVEL.Core.Ntp
{
    /// <summary>
    /// Remembers the device's date when the clock was last validated, so a changed device date
    /// (for example a clock set forward) is seen on the next check.
    /// </summary>
    public class DateChangedDetector
    {
        private const string lastValidatedDateKey = "DateChangedDetector_LastValidatedDate";

        /// <summary>
        /// False when no date was validated yet or the device's UTC date is another one now.
        /// </summary>
        public bool IsDateSameSinceLastValidation()
        {
            return PlayerPrefs.GetString(lastValidatedDateKey) == Today();
        }

        public void ValidateDate()
        {
            PlayerPrefs.SetString(lastValidatedDateKey, Today());
            PlayerPrefs.Save();
        }

        private static string Today()
        {
            return DateTime.UtcNow.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        }
    }
}
