#if FACEBOOK

using System;
using System.Collections;
using System.Collections.Generic;
using Facebook.MiniJSON;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace BRIBEVEL.Kart.Client.Metagame {
public class FacebookPlatform : ISocialPlatform
{
    private readonly FacebookLocalUser _localUser;

    Action<bool> callback;
    Action<bool, string> callbackErr;

    private readonly IEnumerable<string> permissions;
    private readonly bool downloadPicture;
    private readonly bool profilePictureDownloaded;
    private bool logInAfterInit;

    #region Init

    public FacebookPlatform() {
        permissions = new List<string> { "public_profile"};
        profilePictureDownloaded = false;
        _localUser = new FacebookLocalUser(this);
        if (_localUser.authenticated && string.IsNullOrWhiteSpace(_localUser.id)) {
            _localUser.SetId(AccessToken.CurrentAccessToken.UserId);
        }
    }

    private void OnInitComplete()
    {
        if (FB.IsLoggedIn)
        {
            LoadUserInfo();
        }
        else if (logInAfterInit)
        {
            LogIn();
        }
        else
        {
            Callback(false, "Init error");
        }
    }

    private void Callback(bool success, string error)
    {
        if (callback != null)
        {
            callback(success);
        }

        if (callbackErr != null)
        {
            callbackErr(success, error);
        }
    }

    #endregion

    #region Auth


    private void LoadUserInfo()
    {
        if (!FB.IsLoggedIn || AccessToken.CurrentAccessToken == null)
        {
            Callback(false, "No token");
            return;
        }

        FB.API("me?fields=id,name", HttpMethod.GET, result =>
        {
            if (!string.IsNullOrEmpty(result.Error))
            {
                Callback(false, "Failed to get profile");
                return;
            }

            var dict = Json.Deserialize(result.RawResult) as Dictionary<string, object>;

            if (dict == null || dict.ContainsKey("error"))
            {
                Callback(false, "Error getting profile");
                return;
            }

            _localUser.SetId(AccessToken.CurrentAccessToken.UserId);
            _localUser.SetUserName(dict["name"].ToString());

            Callback(true, null);
        });
    }

    public bool Authenticated()
    {
        return FB.IsLoggedIn
               && AccessToken.CurrentAccessToken != null
               && (!downloadPicture || (downloadPicture && profilePictureDownloaded));
    }

    public void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback)
    {
        throw new NotImplementedException();
    }

    public void ReportProgress(string achievementID, double progress, Action<bool> callback)
    {
        throw new NotImplementedException();
    }

    public void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback)
    {
        throw new NotImplementedException();
    }

    public void LoadAchievements(Action<IAchievement[]> callback)
    {
        throw new NotImplementedException();
    }

    public IAchievement CreateAchievement()
    {
        throw new NotImplementedException();
    }

    public void ReportScore(long score, string board, Action<bool> callback)
    {
        throw new NotImplementedException();
    }

    public void LoadScores(string leaderboardID, Action<IScore[]> callback)
    {
        throw new NotImplementedException();
    }

    public ILeaderboard CreateLeaderboard()
    {
        throw new NotImplementedException();
    }

    public void ShowAchievementsUI()
    {
        throw new NotImplementedException();
    }

    public void ShowLeaderboardUI()
    {
        throw new NotImplementedException();
    }

    #endregion

    #region Login

    public void Authenticate(ILocalUser user, Action<bool> callback)
    {
        this.callback = callback;

        if (!FB.IsInitialized)
        {
            Init(true);
            return;
        }

        if (FB.IsLoggedIn)
        {
            LoadUserInfo();
        }
        else
        {
            LogIn();
        }
    }

    public void Authenticate(ILocalUser user, Action<bool, string> callback)
    {
        callbackErr = callback;

        if (!FB.IsInitialized)
        {
            Init(false);
            return;
        }

        if (FB.IsLoggedIn)
        {
            LoadUserInfo();
        }
        else
        {
            Callback(false, "Can't login");
        }
    }

    private void LogIn()
    {
        FB.LogInWithReadPermissions(permissions, delegate(ILoginResult result) {
                                                     if (result == null) {
                                                         Callback(false, "OnLogin error");
                                                         return;
                                                     }

                                                     if (!string.IsNullOrEmpty(result.Error)) {
                                                         Callback(false, result.Error);
                                                         return;
                                                     }

                                                     if (result.Cancelled || string.IsNullOrEmpty(result.RawResult)) {
                                                         Callback(false, "OnLogin Cancelled");
                                                         return;
                                                     }

                                                     LoadUserInfo();
                                                 });
    }

    public void LogIn(Action<bool> callback)
    {
        this.callback = callback;

        if (!FB.IsInitialized)
        {
            Init(true);
            return;
        }

        LogIn();
    }

    public void LogIn(Action<bool, string> callback)
    {
        callbackErr = callback;

        if (!FB.IsInitialized)
        {
            Init(true);
            return;
        }

        LogIn();
    }

    #endregion

    #region Logout

    public void LogOut()
    {
        FB.LogOut();
    }

    #endregion

    #region Init

    private void Init(bool login)
    {
        logInAfterInit = login;
        FB.Init(OnInitComplete, _ => { });
    }

    #endregion

    public void LoadFriends(ILocalUser user, Action<bool> callback)
    {
        throw new NotImplementedException();
    }

    public void LoadScores(ILeaderboard board, Action<bool> callback)
    {
        throw new NotImplementedException();
    }

    public bool GetLoading(ILeaderboard board)
    {
        return board.loading;
    }

    public ILocalUser localUser
    {
        get { return _localUser; }
    }

    private class FacebookLocalUser : FacebookUserProfile, ILocalUser
    {
        private readonly FacebookPlatform _platform;
        private FacebookUserProfile[] _friends;

        public FacebookLocalUser(FacebookPlatform platform)
        {
            _platform = platform;
        }

        public void SetFriends(FacebookUserProfile[] friends)
        {
            _friends = friends;
        }

        public void Authenticate(Action<bool> callback)
        {
            _platform.Authenticate(this, callback);
        }

        public void Authenticate(Action<bool, string> callback)
        {
            _platform.Authenticate(this, callback);
        }

        public void LoadFriends(Action<bool> callback)
        {
            _platform.LoadFriends(this, callback);
        }

        public IUserProfile[] friends
        {
            get
            {
                return _friends;
            }
        }

        public bool authenticated
        {
            get { return _platform.Authenticated(); }
        }

        public bool underage
        {
            get { throw new NotSupportedException(); }
        }
    }

    private class FacebookUserProfile : IUserProfile
    {
        protected FacebookUserProfile()
        {
        }

        public FacebookUserProfile(string id, string userName, bool isFriend)
        {
            this.id = id;
            this.userName = userName;
            this.isFriend = isFriend;
        }

        public void SetId(string id)
        {
            this.id = id;
        }

        public void SetUserName(string userName)
        {
            this.userName = userName;
        }

        public void SetImage(Texture2D image)
        {
            this.image = image;
        }

        public void SetIsFriend(bool isFriend)
        {
            this.isFriend = isFriend;
        }

        public string userName { get; set; }
        public string id { get; set; }
        public bool isFriend { get; set; }

        public UserState state
        {
            get { throw new NotImplementedException(); }
        }

        public Texture2D image { get; set; }
    }
}
}

#endif
