/*
 * Stores the access token and public id in EnvPlayerPrefs. The constructor loads both, defaulting
 * to empty strings. Save updates the properties, writes both values and flushes. HasServerAccount
 * depends only on the public id being non-empty.
 */
using BRIBEVEL.Kart.Utils;

namespace BRIBEVEL.Kart.Client.Metagame {
  public class Player {
    private const string accessTokenKey = "accessToken";
    private const string publicIdKey = "publicId";

    public string AccessToken { get; private set; }
    public string PublicId { get; private set; }
    public Player() {
      AccessToken = EnvPlayerPrefs.GetString(accessTokenKey, string.Empty);
      PublicId = EnvPlayerPrefs.GetString(publicIdKey, string.Empty);
    }

    public bool HasServerAccount() {
      return !string.IsNullOrEmpty(PublicId);
    }

    public void Save(string accessToken, string publicId) {
      AccessToken = accessToken;
      PublicId = publicId;
      EnvPlayerPrefs.SetString(accessTokenKey, AccessToken);
      EnvPlayerPrefs.SetString(publicIdKey, PublicId);
      EnvPlayerPrefs.Save();
    }
  }
}
