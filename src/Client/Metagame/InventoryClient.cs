/*
 * Sends inventory, stash, sale, purchase and item-use requests through the shared
 * MetagameClientQueue and keeps the local player, inventory, kart and cup caches in step with
 * them. Each public method builds a protobuf args object and queues it under a named handler
 * route. It then hands the result to optional success and failure callbacks; on failure only the
 * error code is passed on and the message is dropped. Selling and buying change the caches before
 * the request is queued. The consume calls change caches only from the server response, and the
 * get and claim calls leave caches untouched.
 */
using UnityEngine;
using System.Collections.Generic;
using BRIBEVEL.Kart.Utils.Analytics;

namespace BRIBEVEL.Kart.Client.Metagame
{
  public class InventoryClient
  {
    /// <summary>
    /// Every request from this client goes through this queue; the cache fields below are the
    /// client-side copies the handlers write to.
    /// </summary>
    private readonly MetagameClientQueue queue;
    private readonly MetagameItemConfig itemConfig;
    private readonly PlayerCache playerCache;
    private readonly InventoryCache inventoryCache;
    private readonly KartCache kartCache;
    private readonly CupCache cupCache;

    public InventoryClient(MetagameClientQueue queue, MetagameItemConfig itemConfig, PlayerCache playerCache,
      InventoryCache inventoryCache, KartCache kartCache, CupCache cupCache)
    {
      this.queue = queue;
      this.itemConfig = itemConfig;
      this.playerCache = playerCache;
      this.inventoryCache = inventoryCache;
      this.kartCache = kartCache;
      this.cupCache = cupCache;
    }

    /// <summary>
    /// Asks for the whole inventory with no args; the response goes to the caller unchanged and no
    /// cache is written here.
    /// </summary>
    public void GetInventory(System.Action<Protos.InventoryResponse> success, System.Action<string> failure)
    {
      queue.Request("metagame.itemHandler.getInventory", null,
        (Protos.InventoryResponse res) =>
      {
        success?.Invoke(res);
      },
      (string code, string message) =>
      {
        failure?.Invoke(code);
      });
    }

    public void ClaimStashItemsById(IReadOnlyCollection<string> instanceIds,
      System.Action<Protos.InventoryResponse> success, System.Action<string> failure)
    {
      Protos.ClaimStashItemsByIDArgs args = new Protos.ClaimStashItemsByIDArgs();
      // All given instance ids are added to the repeated field in one call; an empty collection
      // sends a request with no ids.
      args.InstanceIds.Add(instanceIds);

      queue.Request("metagame.itemHandler.claimStashItemsByID", args,
        (Protos.InventoryResponse res) =>
      {
        success?.Invoke(res);
      },
      (string code, string message) =>
      {
        failure?.Invoke(code);
      });
    }

    /// <summary>
    /// Takes the same stash ids as ClaimStashItemsById but uses a different route that answers with
    /// a RewardResponse instead of an inventory.
    /// </summary>
    public void ClaimStashRewardsById(IReadOnlyCollection<string> instanceIds,
      System.Action<Protos.RewardResponse> success, System.Action<string> failure)
    {
      Protos.ClaimStashRewardsByIDArgs args = new Protos.ClaimStashRewardsByIDArgs();
      args.InstanceIds.Add(instanceIds);

      queue.Request("metagame.itemHandler.claimStashRewardsByID", args,
        (Protos.RewardResponse res) =>
      {
        success?.Invoke(res);
      },
      (string code, string message) =>
      {
        failure?.Invoke(code);
      });
    }

    /// <summary>
    /// Wraps one item into a single-entry map so that selling one item follows exactly the same
    /// path as SellItems.
    /// </summary>
    public void SellItem(string itemId, int amount, System.Action<Protos.SellItemsResponse> success = null,
      System.Action<string> failure = null)
    {
      ItemAmountMap itemAmounts = new ItemAmountMap();
      itemAmounts[itemId] = amount;
      SellItems(itemAmounts, success, failure);
    }

    public void SellItems(ItemAmountMap itemAmounts, System.Action<Protos.SellItemsResponse> success = null,
      System.Action<string> failure = null)
    {
      // The item removal and every reward below are applied between LockCacheUpdated and
      // UnlockCacheUpdated(true), so all of these cache changes fall inside one locked section.
      inventoryCache.LockCacheUpdated();
      inventoryCache.UseItems(itemAmounts);
      foreach (KeyValuePair<string, int> pair in itemAmounts)
      {
        // Each sold item's sale reward from config is scaled by the sold amount, then split into
        // currencies, items and karts for the three caches; selling 4 of an item multiplies its
        // per-item reward by 4.
        RewardMap reward = itemConfig.SaleReward(pair.Key);
        reward.Multiply(pair.Value);
        reward.GiveCurrenciesTo(playerCache);
        reward.GiveItemsTo(inventoryCache);
        reward.GiveKartsTo(kartCache);
      }
      inventoryCache.UnlockCacheUpdated(true);

      // The same map is sent to the server after the local update, so the request carries exactly
      // the amounts already applied to the caches.
      Protos.SellItemsArgs args = new Protos.SellItemsArgs()
      {
        SoldItems = { itemAmounts },
      };

      queue.Request("metagame.itemHandler.sell", args,
        (Protos.SellItemsResponse res) =>
      {
        success?.Invoke(res);
      },
      (string code, string message) =>
      {
        failure?.Invoke(code);
      });
    }

    public void BuyConsumableItem(ConsumableItem consumableItem, int amount, System.Action success = null,
      System.Action<string> failure = null)
    {
      // Total hard cost is unit cost times amount; Cost 5 and amount 3 give 15, and that same
      // value is later reported to analytics.
      int hardCost = consumableItem.Cost * amount;
      // The item is added and the hard currency spent locally before the request is queued.
      inventoryCache.AddItem(consumableItem.Id, amount);
      playerCache.SpendHard(hardCost);

      Protos.BuyConsumableItemArgs args = new Protos.BuyConsumableItemArgs()
      {
        ItemId = consumableItem.Id,
        Amount = amount
      };

      queue.Request("metagame.itemHandler.buyConsumableItem", args,
        (Protos.BuyConsumableItemResponse res) =>
      {
        // Analytics is logged only once the server accepts the purchase.
        AnalyticsUtils.SpentHardCurrency("BuyConsumableItem", consumableItem.Id, hardCost);

        // The player and inventory caches are then overwritten with the server's copies, replacing
        // the local changes made above.
        playerCache.UpdateCache(res.Player);
        inventoryCache.UpdateCache(res.Inventory);

        success?.Invoke();
      },
      (string code, string message) =>
      {
        failure?.Invoke(code);
      });
    }

    public void ConsumeRefillEnergy(string itemId, System.Action success = null, System.Action<string> failure = null)
    {
      Protos.ConsumeRefillEnergyArgs args = new Protos.ConsumeRefillEnergyArgs()
      {
        ItemId = itemId
      };

      // Unlike the purchase, nothing is changed locally first; the player and inventory caches
      // change only from the response.
      queue.Request("metagame.itemHandler.consumeRefillEnergy", args,
        (Protos.ConsumeRefillEnergyResponse res) =>
      {
        playerCache.UpdateCache(res.Player);
        inventoryCache.UpdateCache(res.Inventory);
        success?.Invoke();
      },
      (string code, string message) =>
      {
        failure?.Invoke(code);
      });
    }

    public void ConsumeEnduranceItem(string itemId, string kartId, string cupId, System.Action success = null,
      System.Action<string> failure = null)
    {
      // The kart and cup ids tell the server which kart in which cup the item is used on; the
      // response carries the updated cup and inventory.
      Protos.ConsumeEnduranceItemArgs args = new Protos.ConsumeEnduranceItemArgs()
      {
        ItemId = itemId,
        KartId = kartId,
        CupId = cupId,
      };

      queue.Request("metagame.itemHandler.consumeEnduranceItem", args,
        (Protos.ConsumeEnduranceItemResponse res) =>
      {
        cupCache.UpdateCup(res.Cup);
        inventoryCache.UpdateCache(res.Inventory);

        success?.Invoke();
      },
      (string code, string message) =>
      {
        failure?.Invoke(code);
      });
    }

    public void ConsumeTeamEnduranceItem(string itemId, string cupId, System.Action success = null,
      System.Action<string> failure = null)
    {
      // The team variant sends no kart id but reads the same ConsumeEnduranceItemResponse shape as
      // the single-kart call.
      Protos.ConsumeTeamEnduranceItemArgs args = new Protos.ConsumeTeamEnduranceItemArgs()
      {
        ItemId = itemId,
        CupId = cupId,
      };

      queue.Request("metagame.itemHandler.consumeTeamEnduranceItem", args,
        (Protos.ConsumeEnduranceItemResponse res) =>
        {
          cupCache.UpdateCup(res.Cup);
          inventoryCache.UpdateCache(res.Inventory);

          success?.Invoke();
        },
        (string code, string message) =>
      {
        failure?.Invoke(code);
      });
    }

    public void ConsumeRebuildItem(string itemId, string kartId, string cupId, System.Action success = null,
      System.Action<string> failure = null)
    {
      // Rebuild reuses the endurance args and response types; only the route name differs from
      // ConsumeEnduranceItem.
      Protos.ConsumeEnduranceItemArgs args = new Protos.ConsumeEnduranceItemArgs()
      {
        ItemId = itemId,
        KartId = kartId,
        CupId = cupId,
      };

      queue.Request("metagame.itemHandler.consumeRebuildItem", args,
        (Protos.ConsumeEnduranceItemResponse res) =>
      {
        cupCache.UpdateCup(res.Cup);
        inventoryCache.UpdateCache(res.Inventory);

        success?.Invoke();
      },
      (string code, string message) =>
      {
        failure?.Invoke(code);
      });
    }

    public void ConsumeTeamRebuildItem(string itemId, string cupId, System.Action success = null,
      System.Action<string> failure = null)
    {
      Protos.ConsumeTeamEnduranceItemArgs args = new Protos.ConsumeTeamEnduranceItemArgs()
      {
        ItemId = itemId,
        CupId = cupId,
      };

      // Team rebuild reuses the team endurance args and differs from ConsumeTeamEnduranceItem only
      // in its route.
      queue.Request("metagame.itemHandler.consumeTeamRebuildItem", args,
        (Protos.ConsumeEnduranceItemResponse res) =>
      {
        cupCache.UpdateCup(res.Cup);
        inventoryCache.UpdateCache(res.Inventory);

        success?.Invoke();
      },
      (string code, string message) =>
      {
        failure?.Invoke(code);
      });
    }
  }
}
