/*
 * Performs kart level-ups, rank-ups and shop purchases. Each call applies the currency, item and
 * kart changes to the local caches first, then sends the matching request through the metagame
 * queue. The two upgrade calls give the caller no callbacks; their only response handling is to
 * refresh store offers, and their failure handlers do nothing. BuyKart chooses hard or soft
 * currency from the kart config and reports back through parameterless callbacks.
 */
using UnityEngine;
using BRIBEVEL.Kart.Utils.Analytics;
using System;
using System.Linq;

namespace BRIBEVEL.Kart.Client.Metagame
{
  public class KartClient
  {
    private readonly MetagameClientQueue queue;
    private readonly MetagameItemConfig itemConfig;
    private readonly UpgradeConfig upgradeConfig;
    private readonly KartConfig kartConfig;
    private readonly KartCache kartCache;
    private readonly PlayerCache playerCache;
    private readonly InventoryCache inventoryCache;
    private readonly StoreCache storeCache;

    public KartClient(MetagameClientQueue queue, MetagameItemConfig itemConfig, UpgradeConfig upgradeConfig,
      KartConfig kartConfig, KartCache kartCache, PlayerCache playerCache, InventoryCache inventoryCache,
      StoreCache storeCache)
    {
      this.queue = queue;
      this.itemConfig = itemConfig;
      this.upgradeConfig = upgradeConfig;
      this.kartConfig = kartConfig;
      this.kartCache = kartCache;
      this.playerCache = playerCache;
      this.inventoryCache = inventoryCache;
      this.storeCache = storeCache;
    }

    public void UpgradeKartLevel(Kart kart, int levelBits, int softCost)
    {
      // Soft currency and the level change are applied locally; levelBits is used only here and is
      // not part of the request args.
      playerCache.SpendSoft(softCost);
      kartCache.UpgradeKartLevel(kart.Id, levelBits);

      // UsedItems is built from an empty array, so the level-up request lists no items as used.
      Protos.LevelUpKartArgs args = new Protos.LevelUpKartArgs
      {
        KartId = kart.Id,
        UsedItems = { ItemAmountMapEx.ToItemAmountMap(Array.Empty<string>()) }
      };

      queue.Request("metagame.itemHandler.levelUpKart", args,
        (Protos.LevelUpKartResponse res) =>
      {
        // Store offers are replaced only when the response carries at least one.
        if (res.Offers != null && res.Offers.Count > 0)
        {
          storeCache.UpdateCache(res.Offers.ToList());
        }
      },
      (string code, string message) =>
      {
      });
    }

    public void UpgradeKartRank(Kart kart)
    {
      // The soft cost and the needed items both come from the rank config for the kart's quality.
      RankConfig rankConfig = upgradeConfig.Rank(kart.Quality);

      playerCache.SpendSoft(rankConfig.UpgradeSoftCost());
      inventoryCache.UseItems(rankConfig.NeededUpgradeItems());
      kartCache.UpgradeKartRank(kart.Id);

      Protos.RankUpKartArgs args = new Protos.RankUpKartArgs
      {
        KartId = kart.Id
      };

      queue.Request("metagame.itemHandler.rankUpKart", args,
        (Protos.RankUpKartResponse res) =>
      {
        if (res.Offers != null && res.Offers.Count > 0)
        {
          storeCache.UpdateCache(res.Offers.ToList());
        }
      },
      (string code, string message) =>
      {
      });
    }

    public void BuyKart(string kartKey, Action success, Action failure)
    {
      // A hard shop cost of -1 marks a kart not sold for hard currency; ShopHardCost -1 gives
      // isHard false, and the soft cost is spent instead.
      bool isHard = kartConfig.ShopHardCost(kartKey) != -1;
      int cost = isHard ? kartConfig.ShopHardCost(kartKey) : kartConfig.ShopSoftCost(kartKey);

      if (isHard)
      {
        playerCache.SpendHard(cost);
      }
      else
      {
        playerCache.SpendSoft(cost);
      }

      Protos.BuyKartFromShopArgs args = new Protos.BuyKartFromShopArgs
      {
        KartId = kartKey
      };

      queue.Request("metagame.itemHandler.buyKartFromShop", args,
        (Protos.BuyKartFromShopResponse res) =>
      {
        // Only hard-currency purchases are reported, using the cost captured before the request.
        if (isHard)
        {
          AnalyticsUtils.SpentHardCurrency("KartShop", kartKey, cost);
        }

        // The kart cache is replaced from the response's kart inventory before success runs.
        kartCache.UpdateCache(res.Inventory.Kart);
        success?.Invoke();
      },
      (string code, string message) =>
      {
        failure?.Invoke();
      });
    }
  }
}
