/*
 * Links the player's account to Facebook and looks up an account by Facebook id. Login
 * authenticates the local user on the wrapped platform. GetPlayer and SyncPlayer first fetch the
 * access token, then send the user id and token to the server through the request queue and report
 * the outcome through the caller's callbacks.
 */
using System;
using Protos;
using UnityEngine.SocialPlatforms;

namespace BRIBEVEL.Kart.Client.Metagame {
  public class FacebookSyncProvider : ISyncProvider {
    private readonly MetagameClientQueue queue;
    private readonly FacebookSocialPlatform platform;
    /// <summary>
    /// Explicit interface implementation, reachable only through an ISyncProvider reference.
    /// </summary>
    SyncProviderType ISyncProvider.Type { get => SyncProviderType.Facebook; }

    public FacebookSyncProvider(MetagameClientQueue queue) {
      this.queue = queue;
      this.platform = new FacebookSocialPlatform();
    }

    public ISocialPlatform GetSocialPlatform() {
      return platform;
    }

    public string GetLoggedId() {
      // Returns an empty string rather than reading the user id while not authenticated.
      if (!IsLogged()) return string.Empty;

      return platform.localUser.id;
    }

    public string GetName() => "facebook";

    public void Login(Action success, Action failure, Action cancel) {
      // The cancel action is never invoked; any unsuccessful authentication goes to failure.
      // success and failure are called without null checks here, so callers must pass both.
      platform.localUser.Authenticate((bool succeeded) => {
        if (succeeded) {
          success();
        } else {
          failure();
        }
      });
    }

    public void Logout() {
      platform.Deauthenticate();
    }

    public bool CanLogout() {
      return true;
    }

    public bool IsLogged() {
      return platform.localUser.authenticated;
    }

    public bool IsEnabled() {
      return true;
    }

    public void GetPlayer(Action<PlayerRecoveryInfo> success, Action<string> failure) {
      // Nothing is sent until the token callback runs, and that callback never runs while the user
      // is not authenticated.
      platform.RequestToken((string token) => {
        var args = new ProviderArgs {
          ProviderId = platform.localUser.id,
          Token = token
        };

        // On failure only the code is passed on and the error text is dropped;
        // SyncClient.SyncAccount inspects that code to decide whether to link.
        queue.RequestOffQueue<ProviderResponse>("metagame.accountHandler.getPlayerWithFacebookID", args,
          delegate(ProviderResponse res) {
            // Copies the server's player id, access token, name and level into the recovery
            // record.
            var player = new PlayerRecoveryInfo(res.PlayerId, res.AccessToken, res.Name, res.Level);
            if (success != null) success(player);
          },
          delegate(string code, string error) { if (failure != null) failure(code); },
          RequestFailureType.Ignore);
      });
    }

    public void SyncPlayer(string playerId, Action success, Action failure) {
      platform.RequestToken((string token) => {
        var args = new ProviderArgs {
          ProviderId = platform.localUser.id,
          Token = token
        };

        queue.RequestOffQueue<ProviderResponse>("metagame.accountHandler.linkFacebookAccount", args,
          delegate(ProviderResponse res) { if (success != null) success(); },
          delegate(string code, string error) { if (failure != null) failure(); },
          RequestFailureType.Ignore);
      });
    }
  }
}
