/*
 * Holds the analytics settings asset: platform keys, an iOS log level that the Inspector limits to
 * 0–5, and a list of logger names with enable flags. The asset is loaded once, on first access to
 * Data.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BRIBEVEL.Modules.AnalyticsModule
{
    public class AnalyticsData : ModuleData
    {
        public string AndroidKey;
        public string iOSKey;

        [Range(0, 5)]
        [Header("0 = no log; 5 = verbose")]
        public int iOSLogLevel = 3;
        public List<AnalyticsLogger> AvailableAnalyticsLoggers;
        private static AnalyticsData m_data;

        [System.Serializable]
        public class AnalyticsLogger
        {
            public string Logger;
            public bool Enable;
        }

        public static AnalyticsData Data
        {
            get
            {
                if (m_data == null)
                    m_data = Load<AnalyticsData>();

                return m_data;
            }
        }

        /// <summary>
        /// Key reads AndroidKey through the cached Data asset.
        /// </summary>
        public static string Key { get => Data.AndroidKey; }
    }
}
