
/*
 * Facebook-backed social platform that reports the current access token string and logs out
 * through the wrapped FacebookPlatform.
 */
namespace BRIBEVEL.Kart.Client.Metagame {
  public class FacebookSocialPlatform : SocialPlatform<FacebookPlatform> {
    public FacebookSocialPlatform() : base(new FacebookPlatform()) {}

    public override void RequestToken(System.Action<string> callback) {
      // When the local user is not authenticated the callback is never called, so nothing that
      // waits on the token runs.
      if (!localUser.authenticated) return;
      callback(global::Facebook.Unity.AccessToken.CurrentAccessToken != null
          ? global::Facebook.Unity.AccessToken.CurrentAccessToken.TokenString
          : string.Empty);
    }

    public override void Deauthenticate() {
      Platform.LogOut();
    }
  }
}
