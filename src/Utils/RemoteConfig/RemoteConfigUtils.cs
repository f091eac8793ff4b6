using System;
using System.Globalization;
using Protos.Metagame;

namespace BRIBEVEL.Kart.Utils.RemoteConfig
{
    /// <summary>
    /// Keeps the remote config in step with the server: login sends the hash of the config held,
    /// and the server answers with new values only when its hash differs.
    /// </summary>
    public static class RemoteConfigUtils
    {
        private static string hash = string.Empty;

        public static RemoteConfigData Config { get; } = new RemoteConfigData();

        public static event Action Updated;

        public static SyncRCArgs GetSyncRCArgs()
        {
            return new SyncRCArgs { Hash = hash };
        }

        /// <summary>
        /// Values are keyed by field name and written as text ("true", "12"); unknown names are
        /// skipped. No values means the config held is current.
        /// </summary>
        public static void Sync(RemoteConfigSync remoteConfig)
        {
            if (remoteConfig == null || remoteConfig.Values.Count == 0)
            {
                return;
            }

            foreach (var pair in remoteConfig.Values)
            {
                var field = typeof(RemoteConfigData).GetField(pair.Key);
                field?.SetValue(Config, Convert.ChangeType(pair.Value, field.FieldType, CultureInfo.InvariantCulture));
            }

            hash = remoteConfig.Hash;
            Updated?.Invoke();
        }
    }
}
