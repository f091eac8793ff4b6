/*
 * Holds the PTAAS module's settings, currently an iOS log level, loaded lazily and shared through
 * Data.
 */
using UnityEngine;

namespace BRIBEVEL.Modules.PTAASModule
{
    public class PTAASData : ModuleData   
    {
        #region Properties

        private static PTAASData m_data;
        public static PTAASData Data
        {
            get
            {
                if (m_data == null)
                {
                    m_data = Load<PTAASData>();
                }

                return m_data;
            }
        }
        
        /// <summary>
        /// The inspector limits the value to 0 through 5; it defaults to 3.
        /// </summary>
        [Header("0 = no log; 5 = verbose")]
        [Range(0,5)]
        public int iOSLogLevel = 3;
        
        #endregion
    }
}
