/*
 * Read-only checks over the player caches and configuration that say whether karts can be upgraded
 * and which mode to suggest next. The suggestions form a priority chain. Event is suggested only
 * when no upgrade is available, ranked only when event is not, and story only when ranked is not.
 */
using System;
using System.Linq;

namespace BRIBEVEL.Kart.Client.Metagame
{
    public class MetagameUtils
    {
        private readonly CacheCollection cacheCollection;
        private readonly ConfigCollection configCollection;


        public MetagameUtils(CacheCollection cacheCollection, ConfigCollection configCollection)
        {
            this.cacheCollection = cacheCollection;
            this.configCollection = configCollection;
        }

        public Kart GetKart(string kartKey)
        {
            // Falls back to creating the kart when the cache returns null for the key.
            return cacheCollection.KartCache.GetKart(kartKey) ??
                                 cacheCollection.KartCache.CreateKartById(kartKey);
        }

        /// <summary>
        /// Needs max level, not max rank, the rank items in inventory, and soft currency strictly
        /// above the cost; an equal amount is not enough.
        /// </summary>
        public bool CanUpgradeKartRank(Kart kart)
        {
            var rankConfig = configCollection.UpgradeConfig.Rank(kart.Quality);
            return kart.ReachedMaxLevel && !kart.ReachedMaxRank &&
                   cacheCollection.InventoryCache.HasItems(rankConfig.NeededUpgradeItems()) &&
                   cacheCollection.PlayerCache.Soft > rankConfig.UpgradeSoftCost();
        }

        /// <summary>
        /// For example, target 100 and current 60 need 40 level bits from inventory and at least 40
        /// × the soft cost multiplier.
        /// </summary>
        public bool CanUpgradeKartLevel(Kart kart)
        {
            if (kart.ReachedMaxLevel) return false;

            var availableLevelBits = GetAvailableLevelBits();
            var missingLevelBits = kart.TargetLevelBits - kart.LevelBits;
            if (missingLevelBits > availableLevelBits)
                return false;
            if (configCollection.ItemConfig.SoftCostMultiplier() * missingLevelBits > cacheCollection.PlayerCache.Soft)
                return false;
            return true;
        }

        public bool CanUpgradeKart(Kart kart)
        {
            return CanUpgradeKartLevel(kart) || CanUpgradeKartRank(kart);
        }

        public bool CanUpgradeBestKartLevel()
        {
            var bestKart = cacheCollection.KartCache.GetBestKart();
            return CanUpgradeKartLevel(bestKart);
        }

        public bool CanUpgradeBestKartRank()
        {
            var bestKart = cacheCollection.KartCache.GetBestKart();
            return CanUpgradeKartRank(bestKart);
        }

        public bool CanUpgradeBestKart()
        {
            var bestKart = cacheCollection.KartCache.GetBestKart();
            return CanUpgradeKart(bestKart);
        }

        public bool IsBestKart(Kart kart)
        {
            return cacheCollection.KartCache.GetBestKart().Id == kart.Id;
        }

        public int GetAvailableLevelBits()
        {
            // Sums BitValue × Amount; two items worth 10 and one worth 25 give 45. The cast throws
            // if a value is not a LevelItem.
            return cacheCollection.InventoryCache.LevelItems.Values.Sum(li => ((LevelItem)li).BitValue * li.Amount);
        }

        public bool ShouldUpgradeKart()
        {
            return CanUpgradeBestKart();
        }


        /// <summary>
        /// An ongoing single-player cup decides on its own by its type; otherwise any kart at max
        /// level but below max rank suggests an event.
        /// </summary>
        public bool ShouldPlayEvent()
        {
            if (ShouldUpgradeKart())
                return false;

            if (cacheCollection.CupCache.IsSPStatusOngoing)
            {
                return cacheCollection.CupCache.SinglePlayerCup.Config.Type == CupType.Event;
            }

            return cacheCollection.KartCache.Karts.Any(k => k.ReachedMaxLevel && !k.ReachedMaxRank);
        }

        /// <summary>
        /// True only when the best kart is below max level, its remaining level bits cost more than
        /// the soft currency held, and at least three karts are off cooldown.
        /// </summary>
        public bool ShouldPlayRanked()
        {
            if (ShouldPlayEvent())
                return false;

            var bestKart = cacheCollection.KartCache.GetBestKart();
            if (bestKart.ReachedMaxLevel)
                return false;

            var hasEnoughSoft = cacheCollection.PlayerCache.Soft >=
                                configCollection.ItemConfig.SoftCostMultiplier() *
                                (bestKart.TargetLevelBits - bestKart.LevelBits);
            if (hasEnoughSoft)
                return false;

            if (cacheCollection.KartCache.GetKarts(cacheCollection.KartCache.KartIds.ToArray()).Count(k => !k.IsOnCooldown) < 3)
                return false;
            
            return true;
        }

        /// <summary>
        /// Also requires a next cup for three stars and energy above zero.
        /// </summary>
        public bool ShouldPlayStory()
        {
            if (ShouldPlayRanked())
                return false;

            if (cacheCollection.CupCache.Record.NextCupIdOrNull(CupStars.Three) == null)
                return false;

            if (cacheCollection.PlayerCache.Energy <= 0)
                return false;

            return true;
        }
    }
}
