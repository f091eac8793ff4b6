/*
 * Front end for account linking. It picks the provider for a SyncProviderType and combines that
 * provider's login state and server lookups with the player cache. IsSynced compares the
 * provider's logged-in id with the provider id stored in the player cache. GetAccount and
 * SyncAccount use that comparison to choose between answering from the cache, asking the server,
 * reporting a conflict, or linking the current player.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Protos;
using BRIBEVEL.Kart.App;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace BRIBEVEL.Kart.Client.Metagame {
  public class SyncClient {
    private readonly IAppDelegate appDelegate;
    private readonly PlayerCache playerCache;
    private readonly IDictionary<SyncProviderType, ISyncProvider> providers;

    public SyncClient(MetagameClientQueue queue, IAppDelegate appDelegate,
        PlayerCache playerCache) {
      this.appDelegate = appDelegate;
      this.playerCache = playerCache;
      // Only Facebook is registered; every other type resolves to a NullSyncProvider in Get.
      this.providers = new Dictionary<SyncProviderType, ISyncProvider> {
        { SyncProviderType.Facebook, new FacebookSyncProvider(queue) },
      };
    }

    /// <summary>
    /// Stores the recovered token and public id on the cached player before asking the app to
    /// restart.
    /// </summary>
    public void RecoverAccount(SyncProviderType provider, string publicId, string accessToken) {
      playerCache.Player.Save(accessToken, publicId);

      appDelegate.RestartGame();
    }

    public bool IsLoggedIn(SyncProviderType provider) {
      return Get(provider).IsLogged();
    }

    public bool IsEnabled(SyncProviderType provider) {
      return Get(provider).IsEnabled();
    }

    public bool IsSynced(SyncProviderType provider) {
      return Get(provider).GetLoggedId()
          == playerCache.GetSyncProviderId(provider);
    }

    public bool CanLogout(SyncProviderType provider) {
      return Get(provider).CanLogout();
    }

    /// <summary>
    /// An already logged-in provider gets success at once, without authenticating again.
    /// </summary>
    public void Login(SyncProviderType provider, Action success, Action failure, Action cancel) {
      var sync = Get(provider);
      if (sync.IsLogged()) {
        if (success != null) success();
      } else {
        sync.Login(success, failure, cancel);
      }
    }

    public void Logout(SyncProviderType provider) {
      Get(provider).Logout();
    }

    /// <summary>
    /// There are three outcomes. If the provider is not logged in, failure runs. If it is logged in
    /// and already synced, and forced is false, the record is built from the cache without a server
    /// call. Otherwise the provider asks the server, and forced = true always takes that route.
    /// </summary>
    public void GetAccount(SyncProviderType provider, Action<PlayerRecoveryInfo> success = null,
        Action failure = null, bool forced = false) {
      if (IsLoggedIn(provider)) {
        if (!forced && IsSynced(provider)) {
          var player = new PlayerRecoveryInfo(
            playerCache.Player.PublicId, playerCache.Player.AccessToken, playerCache.Name, playerCache.Level);
          if (success != null) success(player);
        } else {
          // Adapts the provider's failure code to the parameterless failure, dropping the code.
          Get(provider).GetPlayer(success, delegate(string _) { if (failure != null) failure(); });
        }
      } else {
        if (failure != null) failure();
      }
    }

    /// <summary>
    /// First asks the server for an account tied to the provider id. If one exists and the cache
    /// already records this provider id, success runs; if one exists but the cache records a
    /// different id, conflict receives that account. A failure code containing 400 links the
    /// current player instead; any other code goes to failure.
    /// </summary>
    public void SyncAccount(SyncProviderType provider, Action success, Action<PlayerRecoveryInfo> conflict,
        Action failure) {
      var syncProvider = Get(provider);

      syncProvider.GetPlayer(delegate(PlayerRecoveryInfo recoveryInfo) {
          if (IsSynced(provider)) {
            if (success != null) success();
          } else {
            if (conflict != null) conflict(recoveryInfo);
          }
      }, delegate(string code) {
          // Substring match: "400" and "4001" both match, while "500" does not.
          if (code.Contains("400")) {
            syncProvider.SyncPlayer(playerCache.Player.PublicId,
              delegate {
                // Stored only after the server confirms the link, so IsSynced then holds while the
                // same user stays logged in.
                playerCache.SetSyncProviderId(provider, Get(provider).GetLoggedId());
                if (success != null) success();
              }, failure);
          } else {
            if (failure != null) failure();
          }
      });
    }

    /// <summary>
    /// Returns a new NullSyncProvider on each call for an unregistered type, so callers never
    /// receive null.
    /// </summary>
    public ISyncProvider Get(SyncProviderType provider) {
      if (!providers.ContainsKey(provider)) return new NullSyncProvider();

      return providers[provider];
    }
  }
}
