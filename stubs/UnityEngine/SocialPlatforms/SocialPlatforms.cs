// Stand-in for UnityEngine.SocialPlatforms: the interfaces the game implements, Social, and GameCenter answering not signed in.
using System;

namespace UnityEngine.SocialPlatforms
{
    public enum UserState { Online, OnlineAndAway, OnlineAndBusy, Offline, Playing }

    public interface IUserProfile
    {
        string userName { get; }
        string id { get; }
        bool isFriend { get; }
        UserState state { get; }
        Texture2D image { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        void Authenticate(Action<bool> callback);
        void Authenticate(Action<bool, string> callback);
        void LoadFriends(Action<bool> callback);
        IUserProfile[] friends { get; }
        bool authenticated { get; }
        bool underage { get; }
    }

    public interface IAchievement
    {
        string id { get; set; }
        double percentCompleted { get; set; }
    }

    public interface IAchievementDescription
    {
        string id { get; set; }
    }

    public interface IScore
    {
        string leaderboardID { get; set; }
        long value { get; set; }
    }

    public interface ILeaderboard
    {
        string id { get; set; }
        bool loading { get; }
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback);
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
        void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback);
        void LoadAchievements(Action<IAchievement[]> callback);
        IAchievement CreateAchievement();
        void ReportScore(long score, string board, Action<bool> callback);
        void LoadScores(string leaderboardID, Action<IScore[]> callback);
        ILeaderboard CreateLeaderboard();
        void ShowAchievementsUI();
        void ShowLeaderboardUI();
        void Authenticate(ILocalUser user, Action<bool> callback);
        void Authenticate(ILocalUser user, Action<bool, string> callback);
        void LoadFriends(ILocalUser user, Action<bool> callback);
        void LoadScores(ILeaderboard board, Action<bool> callback);
        bool GetLoading(ILeaderboard board);
    }
}

namespace UnityEngine
{
    using UnityEngine.SocialPlatforms;

    public static class Social
    {
        public static ISocialPlatform Active { get; set; } = new SocialPlatforms.GameCenter.GameCenterPlatform();
        public static ILocalUser localUser => Active.localUser;
    }
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
    // Game Center on a device nobody signed in to: sign-in answers false, lists are empty.
    public class GameCenterPlatform : ISocialPlatform
    {
        class LocalUser : ILocalUser
        {
            public string userName => "";
            public string id => "0";
            public bool isFriend => false;
            public UserState state => UserState.Offline;
            public Texture2D image => null;
            public IUserProfile[] friends => new IUserProfile[0];
            public bool authenticated => false;
            public bool underage => false;
            public void Authenticate(Action<bool> callback) { callback?.Invoke(false); }
            public void Authenticate(Action<bool, string> callback) { callback?.Invoke(false, "Not signed in to Game Center"); }
            public void LoadFriends(Action<bool> callback) { callback?.Invoke(false); }
        }

        public ILocalUser localUser { get; } = new LocalUser();
        public void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback) { callback?.Invoke(new IUserProfile[0]); }
        public void ReportProgress(string achievementID, double progress, Action<bool> callback) { callback?.Invoke(false); }
        public void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback) { callback?.Invoke(new IAchievementDescription[0]); }
        public void LoadAchievements(Action<IAchievement[]> callback) { callback?.Invoke(new IAchievement[0]); }
        public IAchievement CreateAchievement() { return null; }
        public void ReportScore(long score, string board, Action<bool> callback) { callback?.Invoke(false); }
        public void LoadScores(string leaderboardID, Action<IScore[]> callback) { callback?.Invoke(new IScore[0]); }
        public ILeaderboard CreateLeaderboard() { return null; }
        public void ShowAchievementsUI() { }
        public void ShowLeaderboardUI() { }
        public void Authenticate(ILocalUser user, Action<bool> callback) { user.Authenticate(callback); }
        public void Authenticate(ILocalUser user, Action<bool, string> callback) { user.Authenticate(callback); }
        public void LoadFriends(ILocalUser user, Action<bool> callback) { user.LoadFriends(callback); }
        public void LoadScores(ILeaderboard board, Action<bool> callback) { callback?.Invoke(false); }
        public bool GetLoading(ILeaderboard board) { return false; }
    }
}
