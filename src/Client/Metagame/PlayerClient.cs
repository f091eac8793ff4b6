/*
 * Changes the player's name and refills energy with hard currency through the metagame queue,
 * updating PlayerCache. The name change is sent off the main queue with failures ignored and
 * touches the cache only on success. The refill spends its configured cost locally before the
 * request is sent.
 */
using UnityEngine;
using BRIBEVEL.Kart.Utils.Analytics;

namespace BRIBEVEL.Kart.Client.Metagame
{
  public class PlayerClient
  {
    private readonly MetagameClientQueue queue;
    private readonly PlayerCache playerCache;
    private readonly PlayerConfig playerConfig;

    public PlayerClient(MetagameClientQueue queue, PlayerCache playerCache, PlayerConfig playerConfig)
    {
      this.queue = queue;
      this.playerCache = playerCache;
      this.playerConfig = playerConfig;
    }

    public void ChangePlayerName(string name, System.Action success, System.Action<string> failure)
    {
      Protos.ChangePlayerNameArgs args = new Protos.ChangePlayerNameArgs()
      {
        Name = name,
      };

      queue.RequestOffQueue("metagame.playerHandler.changeName", args,
        (Protos.SimpleResponse res) =>
      {
        // The name passed in, not a value from the server, is stored once the server accepts the
        // change.
        playerCache.SetName(name);
        success?.Invoke();
      },
      (string code, string message) =>
      {
        failure?.Invoke(code);
      },
        RequestFailureType.Ignore);
    }

    public void RefillEnergy(System.Action success, System.Action failure)
    {
      playerCache.SpendHard(playerConfig.EnergyRefillCost);
      queue.Request("metagame.playerHandler.refillEnergyHard", null,
        (Protos.RefillEnergyResponse res) =>
      {
        AnalyticsUtils.SpentHardCurrency("RefillEnergyHard", "RefillEnergy", playerConfig.EnergyRefillCost);
        
        // Energy is taken from the server response rather than being set locally.
        playerCache.UpdateEnergy(res.Player.Energy);
        success?.Invoke();
      },
      (string code, string message) =>
      {
        failure?.Invoke();
      });
    }
  }
}
