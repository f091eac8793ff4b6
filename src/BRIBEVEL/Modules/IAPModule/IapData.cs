/*
 * Holds the in-app purchase module's settings: per-store public keys and app id, plus debug item
 * and subscription ids. One instance is loaded lazily through ModuleData.Load and shared through
 * Data.
 */
using System;
using BRIBEVEL.Modules.NotificationsModule;
using UnityEngine;

namespace BRIBEVEL.Modules.IAPModule
{
    public class IapData : ModuleData
    {
        #region Properties        
        
        private static IapData m_data;
        /// <summary>
        /// Loads once on first access and returns the cached instance afterwards.
        /// </summary>
        public static IapData Data
        {
            get
            {
                if (m_data == null)
                {
                    m_data = Load<IapData>();
                }

                return m_data;
            }
        }
        
        #region Platform Public Key

        public string AndroidPublicKey;
        public string XiaomiAppId;
        public string XiaomiAndroidPublicKey;
        public string CafeBazaarAndroidPublicKey;
        
        #endregion

        #region Debug

        [Header("Debug")]
        public string ItemId;

        public string SubscriptionId;
        public string SubscriptionIdUpgrade;
        
        #endregion
        #endregion

        /// <summary>
        /// Unity calls this when inspector values change, so the stored key is kept free of
        /// surrounding whitespace.
        /// </summary>
        private void OnValidate()
        {
            AndroidPublicKey = AndroidPublicKey.Trim();
        }
    }
}
