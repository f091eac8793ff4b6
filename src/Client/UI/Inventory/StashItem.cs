/*
 * Client model of stashed entries that wait to be claimed before they expire, kept in four lists
 * by StashType. StashItem wraps either a StashInstance, which carries an item id, or a
 * RewardStashInstance, which carries a reward map and a task source; it stores the expiry in Unix
 * seconds plus a CellIndex that ties it to a grid cell. Stash adds each entry to the matching list
 * and re-sorts that list by expiry, soonest first. It finds entries by cell, by instance id, or by
 * item id among entries without a cell, and Reset replaces all four lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BRIBEVEL.Kart.Client.Metagame;

namespace BRIBEVEL.Kart.Client.UI.Inventory
{
    public class StashItem
    {
        /// <summary>
        /// This marks an entry that is not yet bound to a grid cell; GetByItemIdNoIndex matches
        /// only entries that still hold it.
        /// </summary>
        public const int InvalidCellIndex = -1;

        public readonly string InstanceId;
        public readonly string ItemId;
        public readonly long ExpirationTimestamp;
        public readonly RewardMap RewardMap;
        public readonly TaskSource Source;

        public int CellIndex = InvalidCellIndex;

        public StashItem(Protos.StashInstance instance)
        {
            InstanceId = instance.Id;
            ItemId = instance.ItemId;
            // Only the timestamp's seconds are kept and its nanoseconds are dropped.
            ExpirationTimestamp = instance.ExpiresAt.Seconds;
        }

        /// <summary>
        /// ItemId stays null for reward entries, and RewardMap and Source stay null for entries
        /// built by the other constructor.
        /// </summary>
        public StashItem(Protos.RewardStashInstance instance)
        {
            InstanceId = instance.Id;
            RewardMap = instance.Reward.ToRewardMap();
            Source = new TaskSource(instance.Source);
            ExpirationTimestamp = instance.ExpiresAt.Seconds;
        }

        public bool HasExpired()
        {
            DateTimeOffset now = AppDateTime.UtcNow;
            // The comparison is inclusive, so an entry counts as expired from the exact second
            // equal to ExpirationTimestamp.
            return now.ToUnixTimeSeconds() >= ExpirationTimestamp;
        }
    }

    public class Stash
    {
        private List<StashItem> levelItems;
        private List<StashItem> rankItems;
        private List<StashItem> consumableItems;
        private List<StashItem> rewardItems;

        public Stash()
        {
            Reset();
        }

        public StashItem GetByCell(StashType tabType, int index)
        {
            // SingleOrDefault throws if two entries in the list share the index, so each cell
            // index may belong to at most one entry per tab. It returns null when there is no
            // match.
            return StashByType(tabType).SingleOrDefault(s => s.CellIndex == index);
        }

        public StashItem GetByItemIdNoIndex(StashType tabType, string itemId)
        {
            return StashByType(tabType).FirstOrDefault(s => s.CellIndex == StashItem.InvalidCellIndex && s.ItemId == itemId);
        }

        public StashItem GetByInstanceId(StashType tabType, string instanceId)
        {
            // The same uniqueness rule applies to instance ids within one tab.
            return StashByType(tabType).SingleOrDefault(s => s.InstanceId == instanceId);
        }

        public void Remove(StashType tabType, StashItem stashItem)
        {
            StashByType(tabType).Remove(stashItem);
        }

        public List<StashItem> StashByType(StashType currentStashType)
        {
            if (currentStashType == StashType.Consumable)
            {
                return consumableItems;
            }

            if (currentStashType == StashType.Rank)
            {
                return rankItems;
            }

            if (currentStashType == StashType.Level)
            {
                return levelItems;
            }

            if (currentStashType == StashType.Reward)
            {
                return rewardItems;
            }

            // An unmatched type returns null, and the callers above would then throw
            // NullReferenceException.
            return null;
        }

        public void Reset()
        {
            levelItems = new List<StashItem>();
            rankItems = new List<StashItem>();
            consumableItems = new List<StashItem>();
            rewardItems = new List<StashItem>();
        }

        public void AddLevel(Protos.StashInstance instance)
        {
            levelItems.Add(new StashItem(instance));
            // Sorting after each add keeps the list in ascending expiry order. List.Sort is
            // unstable, so entries with equal expiry may swap places.
            levelItems.Sort(StashItemSort);
        }

        public void AddRank(Protos.StashInstance instance)
        {
            rankItems.Add(new StashItem(instance));
            rankItems.Sort(StashItemSort);
        }

        public void AddConsumable(Protos.StashInstance instance)
        {
            consumableItems.Add(new StashItem(instance));
            consumableItems.Sort(StashItemSort);
        }

        public void AddReward(Protos.RewardStashInstance instance)
        {
            rewardItems.Add(new StashItem(instance));
            rewardItems.Sort(StashItemSort);
        }

        private static int StashItemSort(StashItem a, StashItem b)
        {
            // The difference is cast to int. For example, a at 1000 and b at 1060 give -60, which
            // puts a first.
            return (int)(a.ExpirationTimestamp - b.ExpirationTimestamp);
        }
    }
}
