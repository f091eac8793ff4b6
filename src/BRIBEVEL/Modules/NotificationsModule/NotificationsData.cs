/*
 * Holds the notifications module's settings: a serializable config of on/off switches and
 * retention schedules, plus push credentials. The config is exposed to the ModuleData base through
 * configObject, and one instance is loaded lazily and shared through Data.
 */
using System;
using UnityEngine;

namespace BRIBEVEL.Modules.NotificationsModule
{
    public class NotificationsData : ModuleData
    {
        #region Config

        [Serializable]
        public class NotificationsConfig
        {
            public bool Enable = true;

            public bool PushEnable = true;
            public bool LocalEnable = true;
            public bool RetentionEnable = true;

            /// <summary>
            /// Defaults to one entry per day from 1 through 8.
            /// </summary>
            public int[] RetentionDays = new[] { 1, 2, 3, 4, 5, 6, 7, 8 };
            public Notifications.GameNotification[] RetentionNotifications;
        }

        public NotificationsConfig Config;

        /// <summary>
        /// Hands Config to the base class as this module's config object.
        /// </summary>
        protected override object configObject => Config;

        #endregion

        [Header("Push notification")]
        public string ProjectId;
        public string GoogleCloudManagerAppId;
        public string PushAuthUser;
        public string PushAuthPass;

        #region Properties

        private static NotificationsData _mData;
        /// <summary>
        /// Loads once on first access and then returns the cached instance.
        /// </summary>
        public static NotificationsData Data
        {
            get
            {
                if (_mData == null)
                {
                    _mData = Load<NotificationsData>();
                }

                return _mData;
            }
        }
        
        #endregion
    }
}
