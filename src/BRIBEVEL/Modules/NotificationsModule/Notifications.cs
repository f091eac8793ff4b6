using System;

namespace BRIBEVEL.Modules.NotificationsModule
{
    public static class Notifications
    {
        /// <summary>
        /// One retention notification of the settings asset; the game reads none of its content.
        /// </summary>
        [Serializable]
        public class GameNotification
        {
        }
    }
}
