/*
 * Builds items from an id and amount, then fills in display and config data from the assets
 * config, the item config and the player's current level. Every item first gets its sprite, sale
 * reward and capacity through SetDynamicData. Level, rank and consumable items then get their
 * extra fields from local functions. Values are read once at creation, so a later player level
 * change isn't reflected in an item already built.
 */
using UnityEngine;

namespace BRIBEVEL.Kart.Client.Metagame {
  public class ItemFactory {
    private readonly AssetsConfig assetsConfig;
    private readonly MetagameItemConfig itemConfig;
    private readonly PlayerCache playerCache;

    public ItemFactory(AssetsConfig assetsConfig, MetagameItemConfig itemConfig, PlayerCache playerCache) {
      this.assetsConfig = assetsConfig;
      this.itemConfig = itemConfig;
      this.playerCache = playerCache;
    }

    public Item CreateBaseItem(string itemId, int amount) {
      Item item = new Item(itemId, amount);
      SetDynamicData(item);
      return item;
    }

    public LevelItem CreateLevelItem(string itemId, int amount) {
      LevelItem levelItem = new LevelItem(itemId, amount);
      SetDynamicData(levelItem);
      SetLevelDynamicData(levelItem);
      return levelItem;

      void SetLevelDynamicData(LevelItem levelItem) {
        levelItem.BitValue = itemConfig.LevelBit(levelItem.Id);
        // The class bonus is 1.5 times the bit value rounded up: for example, 3 bits gives
        // CeilToInt(4.5) = 5.
        levelItem.BitValueClassBonus = Mathf.CeilToInt(levelItem.BitValue * 1.5f);
      }
    }

    public RankItem CreateRankItem(string itemId, int amount, int bits) {
      RankItem rankItem = new RankItem(itemId, amount, bits);
      SetDynamicData(rankItem);
      SetRankDynamicData(rankItem);
      return rankItem;

      void SetRankDynamicData(RankItem rankItem) {
        // Capacity is recomputed with the same call SetDynamicData already made.
        rankItem.Capacity = itemConfig.GetCapacity(rankItem.Id, playerCache.Level);
        rankItem.BitType = itemConfig.GetRankBitId(rankItem.Id);
        rankItem.BitsCapacity = itemConfig.GetRankBitCapacity(rankItem.Id, playerCache.Level);
      }
    }

    public ConsumableItem CreateConsumableItem(string itemId, int amount) {
      ConsumableItem consumableItem = new ConsumableItem(itemId, amount);
      SetDynamicData(consumableItem);
      SetConsumableDynamicData(consumableItem);
      return consumableItem;

      void SetConsumableDynamicData(ConsumableItem consumableItem) {
        consumableItem.Bonus = itemConfig.GetConsumableBonus(consumableItem.Id);
        consumableItem.Tier = itemConfig.GetConsumableTier(consumableItem.Id);
        consumableItem.Type = itemConfig.GetConsumableType(consumableItem.Id);
        var storeValues = itemConfig.GetConsumableStoreValues(consumableItem.Id);
        // With no store values the item isn't sold in the store and Cost falls back to -1.
        // Otherwise Cost is the hard-currency price.
        consumableItem.AvailableInStore = storeValues != null;
        consumableItem.Cost = storeValues?["hard"] ?? -1;
      }
    }

    private void SetDynamicData(Item item) {
      item.Sprite = assetsConfig.MetagameItems.GetItemSprite(item.Id);
      item.SaleReward = itemConfig.SaleReward(item.Id);
      item.Capacity = itemConfig.GetCapacity(item.Id, playerCache.Level);
    }
  }
}
