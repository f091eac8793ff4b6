/*
 * Provider entry for Google Play that reports not logged in and disabled, returns a null platform
 * and an empty id, and names itself google_play. Login, logout, lookup and link calls return
 * without invoking any callback. Every member is an explicit interface implementation, reachable
 * only through an ISyncProvider reference.
 */
using System;
using UnityEngine.SocialPlatforms;

namespace BRIBEVEL.Kart.Client.Metagame {
  public class GooglePlaySyncProvider : ISyncProvider {
    SyncProviderType ISyncProvider.Type { get => SyncProviderType.GooglePlay; }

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

    void ISyncProvider.GetPlayer(Action<PlayerRecoveryInfo> success, Action<string> failure) {
    }

    void ISyncProvider.SyncPlayer(string playerId, Action success, Action failure) {
    }

    string ISyncProvider.GetName() {
      return "google_play";
    }
  }
}
