/*
 * Inert provider that SyncClient.Get returns for types with no registered provider. It reports not
 * logged in and disabled, an empty id and name, and a null platform, and its calls never invoke
 * their callbacks.
 */
using System;
using UnityEngine.SocialPlatforms;

namespace BRIBEVEL.Kart.Client.Metagame {
  public class NullSyncProvider : ISyncProvider {
    SyncProviderType ISyncProvider.Type { get => SyncProviderType.Null; }

    ISocialPlatform ISyncProvider.GetSocialPlatform() {
      return null;
    }

    string ISyncProvider.GetLoggedId() {
      return string.Empty;
    }

    void ISyncProvider.Login(Action success, Action failure, Action cancel) { }
    void ISyncProvider.Logout() { }
    bool ISyncProvider.CanLogout() {
      return true;
    }
    bool ISyncProvider.IsLogged() {
      return false;
    }
    bool ISyncProvider.IsEnabled() {
      return false;
    }
    /// <summary>
    /// Because GetPlayer never calls back, SyncClient.SyncAccount on an unregistered type reports
    /// neither success, conflict nor failure.
    /// </summary>
    void ISyncProvider.GetPlayer(Action<PlayerRecoveryInfo> success, Action<string> failure) { }
    void ISyncProvider.SyncPlayer(string playerId, Action success, Action failure) { }
    string ISyncProvider.GetName() {
      return string.Empty;
    }
  }
}
