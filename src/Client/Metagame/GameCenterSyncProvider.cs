/*
 * Links the player's account to Game Center and looks up an account by Game Center id. It follows
 * the same flow as the Facebook provider: authenticate the local user, fetch a token, then send
 * the user id and token to the server through the queue. Unlike Facebook, it reports itself
 * disabled and not able to log out.
 */
using System;
using Protos;
using UnityEngine.SocialPlatforms;

namespace BRIBEVEL.Kart.Client.Metagame {
  public class GameCenterSyncProvider : ISyncProvider {
    private readonly MetagameClientQueue queue;
    private readonly GameCenterSocialPlatform platform;
    /// <summary>
    /// Explicit interface implementation, reachable only through an ISyncProvider reference.
    /// </summary>
    SyncProviderType ISyncProvider.Type { get => SyncProviderType.GameCenter; }

    public GameCenterSyncProvider(MetagameClientQueue queue) {
      this.queue = queue;
      this.platform = new GameCenterSocialPlatform();
    }

    public ISocialPlatform GetSocialPlatform() {
      return platform;
    }

    public string GetLoggedId() {
      // Returns an empty string rather than reading the user id while not authenticated.
      if (!IsLogged()) return string.Empty;

      return platform.localUser.id;
    }

    public string GetName() => "game_center";

    public void Login(Action success, Action failure, Action cancel) {
      // cancel is never invoked. success and failure are called without null checks, so callers
      // must pass both.
      platform.localUser.Authenticate((bool succeeded) => {
        if (succeeded) {
          success();
        } else {
          failure();
        }
      });
    }

    /// <summary>
    /// Does nothing, which matches CanLogout returning false.
    /// </summary>
    public void Logout() {
    }

    public bool CanLogout() {
      return false;
    }

    public bool IsLogged() {
      return platform.localUser.authenticated;
    }

    public bool IsEnabled() {
      // Reports itself disabled. The SyncClient shown registers only Facebook, so Get never
      // returns this provider there.
      return false;
    }

    public void GetPlayer(Action<PlayerRecoveryInfo> success, Action<string> failure) {
      // The request is sent only from inside the token callback, which does not run for an
      // unauthenticated user.
      platform.RequestToken((string token) => {
        var args = new ProviderArgs {
          ProviderId = platform.localUser.id,
          Token = token
        };

        // Only the failure code reaches the caller; the error text is dropped.
        queue.RequestOffQueue<ProviderResponse>("metagame.accountHandler.getPlayerWithGameCenterID", args,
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

        queue.RequestOffQueue<ProviderResponse>("metagame.accountHandler.linkGameCenterAccount", args,
          delegate(ProviderResponse res) { if (success != null) success(); },
          delegate(string code, string error) { if (failure != null) failure(); },
          RequestFailureType.Ignore);
      });
    }
  }
}
