/*
 * Declares the contract every account-link provider meets, the enum that keys providers in
 * SyncClient, and the record a server account lookup returns.
 */
using System;
using UnityEngine.SocialPlatforms;

namespace BRIBEVEL.Kart.Client.Metagame {
  public enum SyncProviderType {
    /// <summary>
    /// Null is the type reported by NullSyncProvider, which SyncClient.Get returns for any type
    /// that has no registered provider.
    /// </summary>
    Null, Facebook, GooglePlay, GameCenter
  };

  /// <summary>
  /// Account data returned by a lookup, or built from the player cache when the account is already
  /// linked. The fields are public and mutable.
  /// </summary>
  public class PlayerRecoveryInfo {
    public string PublicId;
    public string AccessToken;
    public string Name;
    public int Level;

    public PlayerRecoveryInfo(string publicId, string accessToken, string name, int level) {
      this.PublicId = publicId;
      this.AccessToken = accessToken;
      this.Name = name;
      this.Level = level;
    }
  }

  public interface ISyncProvider {
    SyncProviderType Type { get; }

    ISocialPlatform GetSocialPlatform();

    string GetLoggedId();

    void Login(Action success, Action failure, Action cancel);
    void Logout();

    bool CanLogout();

    bool IsLogged();
    bool IsEnabled();

    /// <summary>
    /// Both calls report their outcome through callbacks. GetPlayer's failure receives a code
    /// string that SyncClient.SyncAccount matches against.
    /// </summary>
    void GetPlayer(Action<PlayerRecoveryInfo> success, Action<string> failure);
    void SyncPlayer(string playerId, Action success, Action failure);

    string GetName();
  }
}
