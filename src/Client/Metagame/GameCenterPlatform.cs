/*
 * Provides an ISocialPlatform whose members do no work. localUser and the two factory methods
 * return null, and GetLoading returns false. Every load, report, show and authenticate method
 * returns without calling its callback, so code waiting on one of these callbacks receives no
 * reply.
 */
using System;
using UnityEngine.SocialPlatforms;

namespace BRIBEVEL.Kart.Client.Metagame {
  public class GameCenterPlatform : ISocialPlatform {

    public ILocalUser localUser { get => null; }

    public IAchievement CreateAchievement() {
      return null;
    }

    public ILeaderboard CreateLeaderboard() {
      return null;
    }

    public void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback) {
    }

    public void LoadAchievements(Action<IAchievement[]> callback) {
    }

    public void LoadScores(string leaderboardId, Action<IScore[]> callback) {
    }

    public void LoadScores(ILeaderboard leaderboard, Action<bool> callback) {
    }

    public void LoadUsers(string[] userIds, Action<IUserProfile[]> callback) {
    }

    public void LoadFriends(ILocalUser localUser, Action<bool> callback) {
    }

    public void ReportProgress(string achievementId, double progress, Action<bool> callback) {
    }

    public void ReportScore(long score, string board, Action<bool> callback) {
    }

    public void ShowAchievementsUI() {
    }

    public void ShowLeaderboardUI() {
    }

    public void Authenticate(ILocalUser localUser, Action<bool, string> callback) {
    }

    public void Authenticate(ILocalUser localUser, Action<bool> callback) {
    }

    public bool GetLoading(ILeaderboard leaderboard) {
      return false;
    }
  }
}
