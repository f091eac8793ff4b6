/*
 * Creates or authenticates the player's server account through the metagame queue. Each call sends
 * remote-config sync args and syncs remote config from the response before the caller's success
 * callback runs. Both requests use RequestFailureType.Handle and forward the error code and
 * message.
 */
using UnityEngine;
using BRIBEVEL.Kart.Utils.RemoteConfig;
using System;
using BRIBEVEL.Kart.Utils;

namespace BRIBEVEL.Kart.Client.Metagame
{
  public class LoginClient
  {
    private readonly MetagameClientQueue queue;

    public LoginClient(MetagameClientQueue queue)
    {
      this.queue = queue;
    }

    public void CreatePlayer(System.Action<Protos.AuthenticatePlayerResponse> success, System.Action<string, string> failure)
    {
      string name = StringUtils.SanitizeDeviceName(StringUtils.WithoutEmojis(SystemInfo.deviceName));
      // Names longer than 3 characters are cut to at most 16; shorter ones become Player plus a
      // random number from 100000 to 999999. For example, a 20-character device name keeps only
      // its first 16 characters.
      string accepted_name = name.Length > 3 ? name.Substring(0, Math.Min(name.Length, 16)) :
        String.Format("Player{0}", UnityEngine.Random.Range(100000, 1000000));

      // Locale falls back to XX when the region id is null or empty.
      Protos.CreatePlayerArgs args = new Protos.CreatePlayerArgs
      {
        Locale = !String.IsNullOrEmpty(Region.Id) ? Region.Id : "XX",
        SyncRCArgs = RemoteConfigUtils.GetSyncRCArgs(),
        Name = accepted_name
      };

      queue.Request("metagame.playerHandler.create", args,
        (Protos.AuthenticatePlayerResponse res) =>
      {
        RemoteConfigUtils.Sync(res.RemoteConfig);
        success?.Invoke(res);
      },
      (string code, string message) =>
      {
        failure?.Invoke(code, message);
      },
        RequestFailureType.Handle);
    }

    public void AuthenticatePlayer(string accessToken, System.Action<Protos.AuthenticatePlayerResponse> success, System.Action<string, string> failure)
    {
      Protos.AuthenticatePlayerArgs args = new Protos.AuthenticatePlayerArgs
      {
        AccessToken = accessToken,
        SyncRCArgs = RemoteConfigUtils.GetSyncRCArgs()
      };

      queue.Request("metagame.playerHandler.authenticate", args,
        (Protos.AuthenticatePlayerResponse res) =>
      {
        RemoteConfigUtils.Sync(res.RemoteConfig);
        success?.Invoke(res);
      },
      (string code, string message) =>
      {
        failure?.Invoke(code, message);
      },
        RequestFailureType.Handle);
    }
  }
}
