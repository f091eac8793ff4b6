/*
 * Wraps metagame item config JSON split into attributes, levelUp, rankUp, rankUpFragments and
 * consumable sections, each keyed by item id. The membership checks decide an item's category by
 * which section holds its id, and the getters read per-item fields or arrays indexed by player
 * level. Rank items and their fragment items point to each other through "fragId" and "itemId".
 * Only the section objects are kept; every value is read from the JSON on each call.
 */
using System;
using System.Linq;
using SimpleJson;
using BRIBEVEL.Kart.Utils;

namespace BRIBEVEL.Kart.Client.Metagame
{
    public class MetagameItemConfig
    {
        private readonly JsonObject attributes;
        private readonly JsonObject level;
        private readonly JsonObject rank;
        private readonly JsonObject rankBit;
        private readonly JsonObject consumable;

        public MetagameItemConfig(JsonObject data)
        {
            attributes = data.Get<JsonObject>("attributes");
            level = data.Get<JsonObject>("levelUp");
            rank = data.Get<JsonObject>("rankUp");
            rankBit = data.Get<JsonObject>("rankUpFragments");
            consumable = data.Get<JsonObject>("consumable");
        }

        public int LevelBit(string itemId)
        {
            return level.Get<JsonObject>(itemId).Get<int>("xp");
        }

        /// <summary>
        /// Soft cost is the level item's xp times the multiplier, rounded up. For example, xp 10
        /// with a multiplier of 1.25 gives 12.5, which becomes 13.
        /// </summary>
        public int LevelSoft(string itemId)
        {
            return UnityEngine.Mathf.CeilToInt(LevelBit(itemId) * SoftCostMultiplier());
        }

        /// <summary>
        /// An id found in any of the four sections counts as an inventory item.
        /// </summary>
        public bool IsInventoryItem(string itemId)
        {
            return IsLevelItem(itemId) || IsConsumableItem(itemId) || IsRankItem(itemId) || IsRankBitItem(itemId);
        }

        public bool IsLevelItem(string itemId)
        {
            return level.ContainsKey(itemId);
        }

        public bool IsConsumableItem(string itemId)
        {
            return consumable.ContainsKey(itemId);
        }

        public bool IsRankItem(string itemId)
        {
            return rank.ContainsKey(itemId);
        }

        public bool IsRankBitItem(string itemId)
        {
            return rankBit.ContainsKey(itemId);
        }

        /// <summary>
        /// Sections are checked in level, rank, consumable order, so an id present in more than one
        /// uses the first match. Rank-fragment ids and unknown ids return null. Otherwise the
        /// entry's "sale" object becomes the RewardMap.
        /// </summary>
        public RewardMap SaleReward(string itemId)
        {
            JsonObject itemData = null;

            if (IsLevelItem(itemId))
            {
                itemData = level.Get<JsonObject>(itemId);
            }
            else if (IsRankItem(itemId))
            {
                itemData = rank.Get<JsonObject>(itemId);
            }
            else if (IsConsumableItem(itemId))
            {
                itemData = consumable.Get<JsonObject>(itemId);
            }

            return itemData?.Get<JsonObject>("sale").ToRewardMap();
        }

        public string GetRankBitId(string itemId)
        {
            return rank.Get<JsonObject>(itemId).Get<string>("fragId");
        }

        public string GetRankIdFromBit(string rankBitId)
        {
            return rankBit.Get<JsonObject>(rankBitId).Get<string>("itemId");
        }

        /// <summary>
        /// Player level is 1-based: level 1 reads index 0 of maxInventoryCapacity. Level 0, or a
        /// level above the array length, throws an out-of-range error. The array is converted anew
        /// on every call.
        /// </summary>
        public int GetLevelItemsCapacity(int playerLevel)
        {
            return attributes.Get<JsonObject>("levelUp").Get<JsonArray>("maxInventoryCapacity")
                    .Select(Convert.ToInt32).ToArray()[playerLevel - 1];
        }

        public float SoftCostMultiplier()
        {
            return attributes.Get<JsonObject>("levelUp").Get<float>("softCostMultiplier");
        }

        /// <summary>
        /// Rank items are checked first and take their capacity from a per-level array, indexed
        /// 1-based like GetLevelItemsCapacity. Consumables use a single maxCapacity. Any other id
        /// returns -1.
        /// </summary>
        public int GetCapacity(string itemId, int playerLevel)
        {
            if (IsRankItem(itemId))
            {
                return RankItem(itemId).Get<JsonArray>("maxCapacity").Select(Convert.ToInt32).ToArray()[
                    playerLevel - 1];
            }
            if (IsConsumableItem(itemId))
            {
                return ConsumableItem(itemId).Get<int>("maxCapacity");
            }
            return -1;
        }

        /// <summary>
        /// playerLevel is not read. The value is the rank item's fragmentsToConvert, so itemId must
        /// be a rank item id, not a fragment id.
        /// </summary>
        public int GetRankBitCapacity(string itemId, int playerLevel)
        {
            return RankItem(itemId).Get<int>("fragmentsToConvert");
        }

        public int GetConsumableBonus(string itemId)
        {
            return ConsumableItem(itemId).Get<int>("bonus");
        }

        public int GetConsumableTier(string itemId)
        {
            return ConsumableItem(itemId).Get<int>("tier");
        }

        public string GetConsumableType(string itemId)
        {
            return ConsumableItem(itemId).Get<string>("type");
        }

        /// <summary>
        /// Returns null when the consumable has no "store" object. Otherwise each key in "store"
        /// maps to its int value, and the store object is looked up again for every key.
        /// </summary>
        public System.Collections.Generic.Dictionary<string, int> GetConsumableStoreValues(string itemId)
        {
            var item = ConsumableItem(itemId);
            return !item.ContainsKey("store")
                ? null
                : item.Get<JsonObject>("store").Keys.ToDictionary(key => key, key => item.Get<JsonObject>("store").Get<int>(key));
        }

        JsonObject RankItem(string itemId)
        {
            return rank.Get<JsonObject>(itemId);
        }

        JsonObject ConsumableItem(string itemId)
        {
            return consumable.Get<JsonObject>(itemId);
        }

        /// <summary>
        /// Only consumables whose store values contain a "hard" entry are returned, in the order
        /// the consumable section enumerates its keys.
        /// </summary>
        public string[] GetStoreConsumableIds()
        {
            System.Collections.Generic.List<string> storeConsumableIds = new System.Collections.Generic.List<string>();

            foreach (string consumableId in consumable.Keys)
            {
                System.Collections.Generic.Dictionary<string, int> storeValues = GetConsumableStoreValues(consumableId);

                if (storeValues != null && storeValues.ContainsKey("hard"))
                {
                    storeConsumableIds.Add(consumableId);
                }
            }

            return storeConsumableIds.ToArray();
        }
    }
}
