/*
 * Forwards every ISocialPlatform member unchanged to a wrapped platform of type T. It also adds
 * two abstract operations, RequestToken and Deauthenticate, that each concrete platform defines.
 * The generic parameter keeps the wrapped object's concrete type, so subclasses can call members
 * beyond ISocialPlatform, as FacebookSocialPlatform does with LogOut.
 */
using System;
using UnityEngine.SocialPlatforms;

namespace BRIBEVEL.Kart.Client.Metagame {
  public abstract class SocialPlatform<T> : ISocialPlatform where T : ISocialPlatform {
    /// <summary>
    /// Set once in the constructor; subclasses call through it.
    /// </summary>
    protected readonly T Platform;

    protected SocialPlatform(T platform) {
      Platform = platform;
    }

    /// <summary>
    /// Read from the wrapped platform on every access, so it always reflects that platform's
    /// current user object.
    /// </summary>
    public ILocalUser localUser { get => Platform.localUser; }

    public IAchievement CreateAchievement() {
      return Platform.CreateAchievement();
    }

    public ILeaderboard CreateLeaderboard() {
      return Platform.CreateLeaderboard();
    }

    public void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback) {
      Platform.LoadAchievementDescriptions(callback);
    }

    public void LoadAchievements(Action<IAchievement[]> callback) {
      Platform.LoadAchievements(callback);
    }

    public void LoadScores(string leaderboardId, Action<IScore[]> callback) {
      Platform.LoadScores(leaderboardId, callback);
    }

    public void LoadScores(ILeaderboard leaderboard, Action<bool> callback) {
      Platform.LoadScores(leaderboard, callback);
    }

    public void LoadUsers(string[] userIds, Action<IUserProfile[]> callback) {
      Platform.LoadUsers(userIds, callback);
    }

    /// <summary>
    /// The parameter shadows the localUser property, so the user passed in is forwarded rather than
    /// the wrapped platform's own user.
    /// </summary>
    public void LoadFriends(ILocalUser localUser, Action<bool> callback) {
      Platform.LoadFriends(localUser, callback);
    }

    public void ReportProgress(string achievementId, double progress, Action<bool> callback) {
      Platform.ReportProgress(achievementId, progress, callback);
    }

    public void ReportScore(long score, string board, Action<bool> callback) {
      Platform.ReportScore(score, board, callback);
    }

    public void ShowAchievementsUI() {
      Platform.ShowAchievementsUI();
    }

    public void ShowLeaderboardUI() {
      Platform.ShowLeaderboardUI();
    }

    public void Authenticate(ILocalUser localUser, Action<bool, string> callback) {
      Platform.Authenticate(localUser, callback);
    }

    public void Authenticate(ILocalUser localUser, Action<bool> callback) {
      Platform.Authenticate(localUser, callback);
    }

    public bool GetLoading(ILeaderboard leaderboard) {
      return Platform.GetLoading(leaderboard);
    }

    /// <summary>
    /// Both implementations shown return without calling response when the local user is not
    /// authenticated.
    /// </summary>
    public abstract void RequestToken(Action<string> response);

    /// <summary>
    /// Facebook logs out here, while Game Center does nothing.
    /// </summary>
    public abstract void Deauthenticate();
  }
}
