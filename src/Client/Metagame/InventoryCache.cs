/*
 * Holds the player's items in one map keyed by id, along with a separate stash of pending rewards,
 * and tells observers when either changes. Server inventories arrive through UpdateCache, which
 * clears everything first, or UpdateCacheByType, which replaces only the sections present. Both
 * paths use the same add helpers, which ask the item config whether an id is a level, rank,
 * rank-bit or consumable item. Capacity checks combine the config with the player's level from
 * PlayerCache. The Consume methods first change local state to predict the server's result, then
 * send the request through the inventory client.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Protos;

namespace BRIBEVEL.Kart.Client.Metagame
{
    public class InventoryCache : MetagameCache
    {
        private readonly MetagameItemConfig itemConfig;
        private readonly PlayerCache playerCache;
        private readonly CupCache cupCache;
        private readonly ClientFactory clientFactory;
        private readonly ItemFactory itemFactory;

        /// <summary>
        /// Every held item lives here whatever its kind. The LevelItems, RankItems and
        /// ConsumableItems views filter it by each value's runtime type and build a new map on
        /// every read.
        /// </summary>
        private ItemMap Items { get; set; }
        public ItemMap LevelItems => Items.Where(IsLevelItem).ToDictionary(i => i.Key, i => i.Value).ToItemMap();
        public ItemMap RankItems => Items.Where(IsRankItem).ToDictionary(i => i.Key, i => i.Value).ToItemMap();
        public ItemMap ConsumableItems => Items.Where(IsConsumableItem).ToDictionary(i => i.Key, i => i.Value).ToItemMap();

        /// <summary>
        /// Pending rewards keyed by their id, kept apart from Items and filled only from a server
        /// stash during UpdateCache.
        /// </summary>
        public IDictionary<string, RewardStashInstance> Rewards;

        /// <summary>
        /// For an id not held, returns a fresh factory-made item created with 0 instead of failing.
        /// That object is not put into Items, so changing it does not touch the cache.
        /// </summary>
        public Item GetItem(string itemId)
        {
            return !Items.ContainsKey(itemId)
                ? itemFactory.CreateBaseItem(itemId, 0)
                : Items[itemId];
        }

        /// <summary>
        /// Unlike the neighbouring getters there is no fallback: the id must already be held, and
        /// its value must be a LevelItem for the cast to succeed.
        /// </summary>
        public LevelItem GetLevelItem(string itemId)
        {
            return (LevelItem) Items[itemId];
        }

        public RankItem GetRankItem(string itemId)
        {
            return !Items.ContainsKey(itemId)
                ? itemFactory.CreateRankItem(itemId, 0, 0)
                : (RankItem) Items[itemId];
        }

        public ConsumableItem GetConsumableItem(string itemId)
        {
            return !Items.ContainsKey(itemId)
                ? itemFactory.CreateConsumableItem(itemId, 0)
                : (ConsumableItem) Items[itemId];
        }

        /// <summary>
        /// Only entries with a positive amount count, so a consumable used down to 0 but still in
        /// the map does not match.
        /// </summary>
        public bool HasConsumableItemOfType(string type)
        {
            return ConsumableItems.Any(kvp => 
                kvp.Value.Amount > 0 && 
                itemConfig.GetConsumableType(kvp.Key) == type);
        }

        public InventoryCache(MetagameItemConfig itemConfig, PlayerCache playerCache, 
            CupCache cupCache, ItemFactory itemFactory, ClientFactory clientFactory)
        {
            this.itemConfig = itemConfig;
            this.playerCache = playerCache;
            this.cupCache = cupCache;
            this.clientFactory = clientFactory;
            this.itemFactory = itemFactory;
            ResetAll();
        }

        public int GetItemAmount(string item)
        {
            return !Items.ContainsKey(item) ? 0 : Items[item].Amount;
        }

        /// <summary>
        /// Each id is used and notified on its own, so observers fire once per id, and the same
        /// amount is taken from every listed id.
        /// </summary>
        public void UseItems(string[] items, int amount = 1)
        {
            foreach (var item in items) UseItem(item, amount, notify: true);
        }

        /// <summary>
        /// Subtracts every entry with notifications off, then raises a single update at the end.
        /// </summary>
        public void UseItems(ItemAmountMap items)
        {
            foreach (var item in items) UseItem(item.Key, item.Value, false);
            NotifyObservers();
        }

        /// <summary>
        /// The id must already be in Items. Subtract is applied to whatever amount is held, so
        /// callers that need a guard can check HasItems first.
        /// </summary>
        public void UseItem(string itemId, int amount = 1, bool notify = true)
        {
            Items[itemId].Subtract(amount);
            if (notify) NotifyObservers();
        }


        public void AddItems(ItemAmountMap items)
        {
            // An empty map returns before the loop, so it raises no notification at all.
            if (items.Count <= 0) return;

            foreach (var item in items)
            {
                AddItem(item.Key, item.Value, notify: false);
            }

            NotifyObservers();
        }

        /// <summary>
        /// The config chooses the branch, not the type of any stored object. An id matching none of
        /// the four kinds adds nothing, but it still notifies when notify is true.
        /// </summary>
        public void AddItem(string itemId, int amount = 1, bool notify = true)
        {
            if (itemConfig.IsLevelItem(itemId))
            {
                AddLevelItem(itemId, amount);
            }
            else if (itemConfig.IsConsumableItem(itemId))
            {
                AddConsumableItem(itemId, amount);
            }
            else if (itemConfig.IsRankItem(itemId))
            {
                AddRankItem(itemId, amount, 0, notify);
            }
            else if (itemConfig.IsRankBitItem(itemId))
            {
                // Rank bits are stored on their rank item rather than under their own id. The bit
                // id is mapped to its rank id, and if that rank is not held yet it is created with
                // amount 0 and the bits are added.
                var rankId = itemConfig.GetRankIdFromBit(itemId);
                if (Items.ContainsKey(rankId))
                {
                    var item = (RankItem) Items[rankId];
                    item.AddBits(amount);
                }
                else
                {
                    AddRankItem(rankId, 0, amount, notify);
                }
            }

            if (notify) NotifyObservers();
        }

        private void AddLevelItem(string iId, int amount)
        {
            if (!Items.ContainsKey(iId)) Items[iId] = itemFactory.CreateLevelItem(iId, 0);
            Items[iId].Add(amount);
        }

        private void AddConsumableItem(string iId, int amount)
        {
            if (!Items.ContainsKey(iId)) Items[iId] = itemFactory.CreateConsumableItem(iId, 0);
            Items[iId].Add(amount);
        }

        private void AddRankItem(string itemId, int amount, int bits, bool notify = true)
        {
            if (!Items.ContainsKey(itemId)) Items[itemId] = itemFactory.CreateRankItem(itemId, 0, 0);

            var item = (RankItem) Items[itemId];
            item.Add(amount);
            item.AddBits(bits);

            if (notify) NotifyObservers();
        }

        /// <summary>
        /// Non-level ids are checked against their own per-item capacity. Level ids ignore the id
        /// and are checked only against the shared level item capacity.
        /// </summary>
        public bool CanAdd(string itemId, int amount = 1)
        {
            if (!itemConfig.IsLevelItem(itemId))
                return CanAddStackable(itemId, amount);

            return CanAddLevelItems(amount);
        }

        /// <summary>
        /// Example: capacity 10 at the player's level with 7 level items held in total; adding 3
        /// gives 10 and passes, adding 4 gives 11 and fails.
        /// </summary>
        public bool CanAddLevelItems(int amount)
        {
            var capacity = itemConfig.GetLevelItemsCapacity(playerCache.Level);
            var newLevelItemsCount = LevelItemsCount + amount;
            return newLevelItemsCount <= capacity;
        }

        /// <summary>
        /// Capacity comes from the config for this id at the player's level; an id not held counts
        /// as 0.
        /// </summary>
        private bool CanAddStackable(string itemId, int amount)
        {
            var currentAmount = GetItemAmount(itemId);
            var capacity = itemConfig.GetCapacity(itemId, playerCache.Level);
            var newAmount = currentAmount + amount;

            return newAmount <= capacity;
        }

        /// <summary>
        /// Each entry is checked on its own against the current amounts. Level item entries are
        /// also summed together against the shared level capacity.
        /// </summary>
        public bool CanAdd(ItemAmountMap itemAmounts)
        {
            // Example: capacity 10 with 7 held and two level entries of 2 each. Each passes alone
            // at 9, but together they add 4 for a total of 11, so the final check returns false.
            var levelAmount = 0;
            foreach (var item in itemAmounts)
            {
                var itemId = item.Key;
                var amount = item.Value;
                if (!CanAdd(itemId, amount)) return false;
                if (itemConfig.IsLevelItem(itemId)) levelAmount += amount;
            }

            // The level check is skipped when no level items were requested, so non-level
            // additions are not rejected when level capacity is already exceeded.
            return levelAmount == 0 || CanAddLevelItems(levelAmount);
        }

        /// <summary>
        /// An id that is not held fails even when the requested amount is 0. An empty map returns
        /// true.
        /// </summary>
        public bool HasItems(ItemAmountMap itemAmounts)
        {
            foreach (var item in itemAmounts)
            {
                var itemId = item.Key;
                if (!Items.ContainsKey(itemId)) return false;

                var heldItem = Items[itemId];
                var amount = item.Value;
                if (heldItem.Amount < amount) return false;
            }

            return true;
        }

        /// <summary>
        /// Returns the shared level item capacity for the player's current level, the same limit
        /// CanAddLevelItems uses.
        /// </summary>
        public int GetCapacityLevel()
        {
            return itemConfig.GetLevelItemsCapacity(playerCache.Level);
        }

        /// <summary>
        /// Sums the amounts, not the number of distinct level item ids.
        /// </summary>
        public int LevelItemsCount => LevelItems.Sum(i => i.Value.Amount);

        /// <summary>
        /// Filters for the views above; they test the runtime type of the stored value, not the
        /// config.
        /// </summary>
        private static bool IsLevelItem(KeyValuePair<string, Item> kvp) { return kvp.Value is LevelItem; }
        private static bool IsRankItem(KeyValuePair<string, Item> kvp) { return kvp.Value is RankItem; }
        private static bool IsConsumableItem(KeyValuePair<string, Item> kvp) { return kvp.Value is ConsumableItem; }

        /// <summary>
        /// Replaces both collections with new empty ones, which also drops the rewards stash.
        /// </summary>
        private void ResetAll()
        {
            Items = new ItemMap();
            Rewards = new Dictionary<string, RewardStashInstance>();
        }

        /// <summary>
        /// Keys come from the LevelItems view, a separate map built on read, so removing from Items
        /// inside the loop does not disturb the enumeration.
        /// </summary>
        private void ResetLevelItems()
        {
            foreach (var key in LevelItems.Keys)
                Items.Remove(key);
        }

        private void ResetRankItems()
        {
            foreach (var key in RankItems.Keys)
                Items.Remove(key);
        }

        private void ResetConsumableItems()
        {
            foreach (var key in ConsumableItems.Keys)
                Items.Remove(key);
        }

        /// <summary>
        /// Full replacement: items and rewards are cleared first, then the three item sections and
        /// the stash are applied.
        /// </summary>
        public void UpdateCache(Inventory data)
        {
            ResetAll();
            AddDelta(data.LevelUp, data.RankUp, data.Consumable, data.RewardStash);
        }

        /// <summary>
        /// Only sections that are non-null in the message are cleared and refilled; absent sections
        /// and the rewards stash stay as they were. Observers get one update, or none when every
        /// section is null.
        /// </summary>
        public void UpdateCacheByType(Inventory data)
        {
            bool needsCacheUpdate = false;
            if (data.LevelUp != null)
            {
                ResetLevelItems();
                AddLevelDelta(data.LevelUp, notify: false);
                needsCacheUpdate = true;
            }
            if (data.RankUp != null)
            {
                ResetRankItems();
                AddRankDelta(data.RankUp, notify: false);
                needsCacheUpdate = true;
            }
            if (data.Consumable != null)
            {
                ResetConsumableItems();
                AddConsumableDelta(data.Consumable, notify: false);
                needsCacheUpdate = true;
            }
            
            if (needsCacheUpdate)
                NotifyObservers();
        }
        public void UpdateFromStash(Inventory data)
        {
            UpdateCacheByType(data);
        }

        /// <summary>
        /// The item sections are applied with notifications off and announced once. Rewards are
        /// added after that notification, so observers reacting to a full update still see an empty
        /// stash.
        /// </summary>
        private void AddDelta(LevelUpInventory lui, RankUpInventory rui, ConsumableInventory cui, RewardStash rsi)
        {
            AddLevelDelta(lui, notify: false);
            AddRankDelta(rui, notify: false);
            AddConsumableDelta(cui, notify: false);
            NotifyObservers();
            AddRewardDelta(rsi);
        }

        /// <summary>
        /// Items go through AddItem, so each id is routed by its config kind even though it arrived
        /// in the level section.
        /// </summary>
        private void AddLevelDelta(LevelUpInventory lui, bool notify = true)
        {
            if (lui == null) return;
            foreach (var item in lui.Items)
                AddItem(item.ItemId, item.Amount, false);

            if (notify) NotifyObservers();
        }

        /// <summary>
        /// Rank entries bypass AddItem and go straight to AddRankItem, with each entry's Fragments
        /// passed as bits. A null section still notifies when notify is true.
        /// </summary>
        private void AddRankDelta(RankUpInventory rui, bool notify = true)
        {
            if (rui != null)
                foreach (var item in rui.Items)
                    AddRankItem(item.ItemId, item.Amount, item.Fragments, false);

            if (notify) NotifyObservers();
        }

        private void AddConsumableDelta(ConsumableInventory cui, bool notify = true)
        {
            if (cui == null) return;
            foreach (var item in cui.Items)
                AddItem(item.ItemId, item.Amount, false);

            if (notify) NotifyObservers();
        }

        /// <summary>
        /// Uses Dictionary.Add, so two rewards with the same id throw. In UpdateCache the stash has
        /// just been cleared, so only duplicates within one message collide.
        /// </summary>
        private void AddRewardDelta(RewardStash rsi)
        {
            if (rsi == null) return;
            foreach (var reward in rsi.Rewards)
                Rewards.Add(reward.Id, reward);
        }

        /// <summary>
        /// Refill has no gate: the local prediction always runs and the request is always sent.
        /// onFinish runs right after the client call returns, while onSuccess and onFailure are
        /// handed to the client.
        /// </summary>
        public void ConsumeEnergyItem(ConsumableItem selectedItem, Action onFinish = null, Action onSuccess = null, Action<string> onFailure = null)
        {
            PredictRefillItemBehaviour(selectedItem);
            clientFactory.InventoryClient.ConsumeRefillEnergy(selectedItem.Id, onSuccess, onFailure);
            onFinish?.Invoke();
        }

        /// <summary>
        /// If no kart in the current cup still has endurance, nothing is sent and onFinish is not
        /// called. Otherwise the bonus has already been applied locally before the request goes
        /// out.
        /// </summary>
        public void ConsumeTeamEnduranceItem(ConsumableItem selectedItem, string cupId, Action onFinish = null, Action onSuccess = null, Action<string> onFailure = null)
        {
            if (!PredictTeamEnduranceItemBehaviour(selectedItem, cupId)) return;
            clientFactory.InventoryClient.ConsumeTeamEnduranceItem(selectedItem.Id, cupId, onSuccess, onFailure);
            onFinish?.Invoke();
        }

        /// <summary>
        /// Proceeds only if that kart has a status with positive endurance.
        /// </summary>
        public void ConsumeEnduranceItem(ConsumableItem selectedItem, string currentKartId, string cupId, Action onFinish = null, Action onSuccess = null, Action<string> onFailure = null)
        {
            if (!PredictEnduranceItemBehaviour(selectedItem, cupId, currentKartId)) return;
            clientFactory.InventoryClient.ConsumeEnduranceItem(selectedItem.Id, currentKartId, cupId, onSuccess, onFailure);
            onFinish?.Invoke();
        }

        /// <summary>
        /// The opposite gate to the endurance item: a rebuild is sent only for a kart whose
        /// endurance is 0 or less.
        /// </summary>
        public void ConsumeRebuildItem(ConsumableItem selectedItem, string currentKartId, string cupId, Action onFinish = null, Action onSuccess = null, Action<string> onFailure = null)
        {
            if (!PredictRebuildItemBehaviour(selectedItem, cupId, currentKartId)) return;
            clientFactory.InventoryClient.ConsumeRebuildItem(selectedItem.Id, currentKartId, cupId, onSuccess, onFailure);
            onFinish?.Invoke();
        }

        public void ConsumeTeamRebuildItem(ConsumableItem selectedItem, string cupId, Action onFinish = null, Action onSuccess = null, Action<string> onFailure = null)
        {
            if (!PredictTeamRebuildItemBehaviour(selectedItem, cupId)) return;
            clientFactory.InventoryClient.ConsumeTeamRebuildItem(selectedItem.Id, cupId, onSuccess, onFailure);
            onFinish?.Invoke();
        }

        /// <summary>
        /// Adds Bonus on top of the current endurance, so 3 plus a bonus of 5 gives 8. Cup
        /// observers are notified only when the change is made.
        /// </summary>
        private bool PredictEnduranceItemBehaviour(ConsumableItem i, string cupId, string kartId)
        {
            var status = cupCache.CurrentCup.GetKartStatus(kartId);
            if (status == null || status.Endurance <= 0) return false;

            status.Endurance += i.Bonus;
            cupCache.NotifyObservers();
            return true;
        }

        /// <summary>
        /// Every kart with positive endurance gets the bonus. Cup observers are notified even when
        /// no kart qualified; the return value tells the caller whether to send the request.
        /// </summary>
        private bool PredictTeamEnduranceItemBehaviour(ConsumableItem i, string cupId)
        {
            var atLeastOneUsed = false;
            foreach (var kartId in cupCache.CurrentCup.KartIds)
            {
                var status = cupCache.CurrentCup.GetKartStatus(kartId);
                if (status.Endurance <= 0) continue;
                atLeastOneUsed = true;
                status.Endurance += i.Bonus;
            }

            cupCache.NotifyObservers();
            return atLeastOneUsed;
        }

        /// <summary>
        /// Sets endurance to Bonus rather than adding it, so 0 becomes 5 with a bonus of 5.
        /// </summary>
        private bool PredictRebuildItemBehaviour(ConsumableItem i, string cupId, string kartId)
        {
            var status = cupCache.CurrentCup.GetKartStatus(kartId);
            if (status == null || status.Endurance > 0) return false;

            status.Endurance = i.Bonus;
            cupCache.NotifyObservers();
            return true;
        }

        /// <summary>
        /// Only karts at exactly 0 are rebuilt here, while the single-kart version also accepts
        /// negative endurance.
        /// </summary>
        private bool PredictTeamRebuildItemBehaviour(ConsumableItem i, string cupId)
        {
            var atLeastOneUsed = false;
            foreach (var kartId in cupCache.CurrentCup.KartIds)
            {
                var status = cupCache.CurrentCup.GetKartStatus(kartId);
                if (status.Endurance != 0) continue;

                atLeastOneUsed = true;
                status.Endurance = i.Bonus;
            }

            cupCache.NotifyObservers();
            return atLeastOneUsed;
        }

        /// <summary>
        /// Takes one unit directly from the passed item object, refills energy through PlayerCache,
        /// then notifies player observers. Inventory observers are not notified at this point.
        /// </summary>
        private bool PredictRefillItemBehaviour(ConsumableItem i)
        {
            i.Subtract(1);

            playerCache.RefillEnergy();
            playerCache.NotifyObservers();

            return true;
        }

        public void RemoveRewardFromRewardsStash(string id)
        {
            Rewards.Remove(id);
        }

        public void RemoveRewardsFromRewardsStash(string[] ids)
        {
            foreach (var id in ids)
            {
                Rewards.Remove(id);
            }
        }

        /// <summary>
        /// Wraps each reward's Source in a TaskSource and compares it with Equals. Returns the
        /// first match in the dictionary's enumeration order, or null.
        /// </summary>
        public RewardStashInstance GetRewardFromSource(TaskSource source)
        {
            return Rewards.Values.FirstOrDefault(x => new TaskSource(x.Source).Equals(source));
        }

        /// <summary>
        /// Sources with no matching reward are dropped, so the result can be shorter than the
        /// input, and two sources matching the same reward yield it twice.
        /// </summary>
        public RewardStashInstance[] GetRewardFromSources(TaskSource[] sources)
        {
            return sources.Select(GetRewardFromSource).Where(reward => reward != null).ToArray();
        }
    }
}
