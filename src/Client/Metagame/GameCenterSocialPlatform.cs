/*
 * Game Center social platform that gets its token from a new GameCenter request each time and has
 * no deauthentication step.
 */
namespace BRIBEVEL.Kart.Client.Metagame {
  public class GameCenterSocialPlatform : SocialPlatform<GameCenterPlatform> {
    public GameCenterSocialPlatform() : base(new GameCenterPlatform()) { }

    public override void RequestToken(System.Action<string> callback) {
      // A new GameCenter instance per call gives each request its own id in GameCenter's map.
      if (!localUser.authenticated) return;
      var gc = new GameCenter();
      gc.RequestToken(callback);
    }

    public override void Deauthenticate() {
    }
  }
}
