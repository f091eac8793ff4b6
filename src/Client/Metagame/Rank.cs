/*
 * Models event rankings and reward bundles. Rank turns the player's position in a ranking response
 * into a tier index over its reward list and into a label. RewardMap groups reward amounts under
 * currency, item and kart keys and hands them to player caches. RewardMapEx builds RewardMaps from
 * a flat amount map, from JSON or from a protocol reward.
 */
using System.Collections.Generic;
using System.Text;
using System.Linq;
using BRIBEVEL.Kart.Client.Metagame;
using SimpleJson;
using BRIBEVEL.Kart.Utils;
using Protos;

namespace BRIBEVEL.Kart.Client.Metagame {
  public class Rank {

    /// <summary>
    /// Tier rewards, read by position in Values order rather than looked up by key.
    /// </summary>
    public readonly Dictionary<int, RewardMap> Rewards;
    public TaskRankingResponse TaskRanking;
    public int CurrentPoints;

    public Rank() {
      Rewards = new Dictionary<int, RewardMap>();
    }

    public bool RankIsLoaded {
      get { return TaskRanking != null; }
    }

    public ItemAmountMap GetRewardsByRank(int rank) {
      if (rank < Rewards.Count && rank >= 0) {
        return Rewards.Values.ToArray()[rank].ToItemAmountMap();
      }
      return new ItemAmountMap();
    }

    public ItemAmountMap GetNextRankRewards() {
      if (GetPlayerRankTier() != 0) {
        // Tier 0 has no better tier and gets nothing. Any other tier gets the rewards of the tier
        // just above it.
        return GetRewardsByRank(GetPlayerRankTier() - 1);
      }
      return new ItemAmountMap();
    }

    public string GetUserRankString() {
      if (TaskRanking != null) {
        int tier = GetPlayerRankTier();
        // A tier equal to the reward count means unranked and becomes -1.
        return GetRankString(tier < Rewards.Count ? tier : -1);
      }
      return "No rank data yet";
    }

    public static string GetRankString(int index) {
      if (index < 0) {
        return "Not ranked";
      }

      StringBuilder sb = new StringBuilder();
      // Each index covers ten percent: for example, 0 gives TOP 10% and 2 gives TOP 30% - 40%.
      sb.AppendFormat("TOP {0}%", (index + 1) * 10);
      if (index > 0) {
        sb.AppendFormat(" - {0}%", (index + 2) * 10);
      }
      return sb.ToString();
    }

    public int GetPlayerRankTier() {
      if (TaskRanking == null) {
        // Returning Rewards.Count marks the player as outside every tier.
        return Rewards.Count;
      }
      // No tiers, or fewer ranking entries than tiers, yields tier 0 and avoids dividing by zero.
      if (Rewards.Count == 0 || (TaskRanking.Ranking.Count / Rewards.Count == 0)) {
        return 0;
      }
      // Bucket size is ranking entries per tier, using integer division. For example, 100 entries
      // and 10 tiers give 10 per bucket, so rank 37 lands in tier 3, while rank 105 gives 10,
      // which maps to unranked.
      int tierIndex = TaskRanking.Player.Rank / (TaskRanking.Ranking.Count / Rewards.Count);
      if (tierIndex >= Rewards.Count || tierIndex < 0) {
        return Rewards.Count;
      }
      return tierIndex;
    }

    public void UpdateRank(TaskRankingResponse res) {
      TaskRanking = res;
      CurrentPoints = res.Player.Score;
    }

    public int GetRankCount() {
      return Rewards.Count;
    }
  }

  /// <summary>
  /// Reward groups stored under fixed keys. A missing group reads as null through its property.
  /// </summary>
  public class RewardMap : Dictionary<string, ItemAmountMap> {
    private const string kItems = "items";
    private const string kCurrencies = "currencies";
    private const string kKarts = "karts";

    private bool HasCurrencies { get { return ContainsKey(kCurrencies); } }
    private bool HasItems { get { return ContainsKey(kItems); } }
    private bool HasKarts { get { return ContainsKey(kKarts); } }
    public ItemAmountMap Currencies {
      get {
        if (!HasCurrencies) {
          return null;
        }
        return this[kCurrencies];
      }
    }

    public ItemAmountMap Items {
      get {
        if (!HasItems) {
          return null;
        }
        return this[kItems];
      }
    }

    public ItemAmountMap Karts {
      get {
        if (!HasKarts) {
          return null;
        }
        return this[kKarts];
      }
    }

    public void AddCurrencies(ItemAmountMap currencies) {
      // Dictionary.Add throws if the group is already present, so each group can be added only
      // once.
      Add(kCurrencies, currencies);
    }

    public void AddItems(ItemAmountMap items) {
      Add(kItems, items);
    }

    public void AddKarts(ItemAmountMap karts) {
      Add(kKarts, karts);
    }

    public ItemAmountMap ToItemAmountMap() {
      ItemAmountMap result = new ItemAmountMap();
      if (HasCurrencies) {
        result.Absorb(Currencies);
      }
      if (HasItems) {
        result.Absorb(Items);
      }
      if (HasKarts) {
        result.Absorb(Karts);
      }
      return result;
    }

    public void GiveCurrenciesTo(PlayerCache playerCache) {
      if (!HasCurrencies) {
        return;
      }
      foreach (KeyValuePair<string, int> pair in Currencies) {
        if (pair.Value <= 0) {
          continue;
        }
        playerCache.AddCurrency(pair.Key, pair.Value);
      }
    }

    public void GiveItemsTo(InventoryCache inventoryCache) {
      if (!HasItems) {
        return;
      }
      inventoryCache.AddItems(Items);
    }

    public void GiveKartsTo(KartCache kartCache) {
      if (!HasKarts) {
        return;
      }
      throw new System.NotImplementedException("GiveKartsTo");
    }

    public void SubtractCurrencies(ItemAmountMap subCurrencies) {
      if (!HasCurrencies) {
        return;
      }
      foreach (string itemId in subCurrencies.Keys) {
        // Ids missing from this map start at 0, so results can go negative: for example, absent
        // hard minus 5 gives -5. Nothing happens when there is no currency group.
        this.Currencies[itemId] = this.Currencies.GetAmount(itemId, 0) - subCurrencies[itemId];
      }
    }

    public void Multiply(int amount) {
      if (HasCurrencies) {
        Currencies.Multiply(amount);
      }
      if (HasItems) {
        Items.Multiply(amount);
      }
      if (HasKarts) {
        Karts.Multiply(amount);
      }
    }

    /// <summary>
    /// Counts distinct ids across all groups, not their amounts.
    /// </summary>
    public int RewardsCount() {
      int count = 0;
      if (HasCurrencies) {
        count += Currencies.Count;
      }
      if (HasItems) {
        count += Items.Count;
      }
      if (HasKarts) {
        count += Karts.Count;
      }
      return count;
    }
  }

  public static class RewardMapEx {
    public static RewardMap ToRewardMap(this ItemAmountMap map, MetagameItemConfig itemConfig) {
      List<string> currencyNames = new List<string>() { "soft", "hard" };
      ItemAmountMap currencies = new ItemAmountMap();
      ItemAmountMap items = new ItemAmountMap();
      ItemAmountMap karts = new ItemAmountMap();

      foreach (KeyValuePair<string, int> pair in map) {
        // Inventory items are checked first, then the soft and hard currencies. Every other id is
        // treated as a kart.
        if (itemConfig.IsInventoryItem(pair.Key)) {
          items.Increase(pair.Key, pair.Value);
        } else if (currencyNames.Contains(pair.Key)) {
          currencies.Increase(pair.Key, pair.Value);
        } else {
          karts.Increase(pair.Key, pair.Value);
        }
      }

      RewardMap rewardMap = new RewardMap();

      // Empty groups are left out, so their properties return null.
      if (currencies.Count > 0) {
        rewardMap.AddCurrencies(currencies);
      }
      if (items.Count > 0) {
        rewardMap.AddItems(items);
      }
      if (karts.Count > 0) {
        rewardMap.AddKarts(karts);
      }
      return rewardMap;
    }

    public static RewardMap ToRewardMap(this JsonObject rewardMapJson) {
      var rewardGroups = rewardMapJson.Keys.ToDictionary(groupKey => groupKey,
        groupKey => rewardMapJson.GetWithDefault(groupKey, (JsonObject)null)?.ToItemAmountMap());
      RewardMap rewardMap = new RewardMap();
      // Only the three known group keys are used, and any other key in the JSON is ignored. A
      // group that reads as null is still added as null.
      if (rewardGroups.ContainsKey("currencies")) {
        rewardMap.AddCurrencies(rewardGroups["currencies"]);
      }
      if (rewardGroups.ContainsKey("items")) {
        rewardMap.AddItems(rewardGroups["items"]);
      }
      if (rewardGroups.ContainsKey("karts")) {
        rewardMap.AddKarts(rewardGroups["karts"]);
      }
      return rewardMap;
    }
    public static RewardMap ToRewardMap(this Protos.Reward reward) {
      RewardMap rewardMap = new RewardMap();
      // Only groups present in the message are added.
      if (reward.Currencies != null) {
        rewardMap.AddCurrencies(reward.Currencies.ToItemAmountMap());
      }
      if (reward.Items != null) {
        rewardMap.AddItems(reward.Items.ToItemAmountMap());
      }
      if (reward.Karts != null) {
        rewardMap.AddKarts(reward.Karts.ToItemAmountMap());
      }
      return rewardMap;
    }
  }
}
