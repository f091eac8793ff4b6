/*
 * Chooses where the main-menu suggestion button points the player and routes its clicks.
 * GetCurrentMetagameContext runs a fixed priority chain of checks over the kart, inventory, cup
 * and currency caches, falling back to Story. The view calls RequestUpdate every other frame to
 * re-run the chain. SetMetagameContext touches the view only when the result changes, and
 * ClickedCallback opens the wireframe screen that matches the stored context.
 */
namespace BRIBEVEL.Kart.Client.UI.MainMenu
{
    using System;
    using System.Linq;
    using BRIBEVEL.Kart.Client.Metagame;
    using BRIBEVEL.Kart.Client.UI.Framework;
    using BRIBEVEL.Kart.Client.UI.Store;
    using UnityEngine;

    public class ContextMetagameViewController : ViewController<ContextMetagameView>, IDataProvider
    {
        private readonly SceneWireframe wireframe;
        private readonly PlayerCache playerCache;
        private readonly KartCache kartCache;
        private readonly InventoryCache inventoryCache;
        private readonly CupCache cupCache;
        private readonly GachaCache gachaCache;
        private readonly AssetsConfig assetsConfig;
        private readonly GameModesConfig gmConfig;
        private readonly UpgradeConfig upgradeConfig;
        private readonly MetagameItemConfig itemConfig;

        /// <summary>
        /// Starts as None, which the chain never returns, so the first SetMetagameContext always
        /// applies.
        /// </summary>
        private MetagameContext context;

        private enum MetagameContext
        {
            None = 0,
            Disable = 1,
            Story = 2,
            Ranked = 3,
            Upgrade = 4,
            Event = 5,
            Store = 6,
            Gacha = 7,
            Offer = 8,
            Rewards = 9,
        }

        public ContextMetagameViewController(
            GameObject viewPrefab,
            SceneWireframe wireframe,
            PlayerCache playerCache,
            KartCache kartCache,
            InventoryCache inventoryCache,
            CupCache cupCache,
            GachaCache gachaCache,
            AssetsConfig assetsConfig,
            GameModesConfig gmConfig,
            UpgradeConfig upgradeConfig,
            MetagameItemConfig itemConfig) : base(viewPrefab)
        {
            this.wireframe = wireframe;
            this.playerCache = playerCache;
            this.kartCache = kartCache;
            this.inventoryCache = inventoryCache;
            this.cupCache = cupCache;
            this.gachaCache = gachaCache;
            this.assetsConfig = assetsConfig;
            this.gmConfig = gmConfig;
            this.upgradeConfig = upgradeConfig;
            this.itemConfig = itemConfig;

            this.context = MetagameContext.None;
        }

        public override void OnPresent()
        {
            // The context is set before the view receives this controller as its provider.
            this.SetMetagameContext(this.GetCurrentMetagameContext());
            this.View.Setup(this, this.ClickedCallback);
        }

        public override void OnDismiss() { }

        private void SetMetagameContext(MetagameContext ctx)
        {
            if (this.context == ctx)
            {
                return;
            }

            this.context = ctx;

            // Deactivating the view's object also stops its Update, which is what calls
            // RequestUpdate.
            this.View.gameObject.SetActive(this.context != MetagameContext.Disable);
            this.View.SetSprite(this.ContextSprite(this.context));
        }

        private MetagameContext GetCurrentMetagameContext()
        {
            // The order sets the priority, and the first check that passes wins: an affordable
            // upgrade beats an event or ranked play.
            if (this.ShouldGetReward())
            {
                return MetagameContext.Rewards;
            }

            if (this.ShouldGetGacha())
            {
                return MetagameContext.Gacha;
            }

            if (this.ShouldUpgradeKart())
            {
                return MetagameContext.Upgrade;
            }

            if (this.ShouldBuyOffer())
            {
                return MetagameContext.Offer;
            }

            if (this.ShouldPlayEvent())
            {
                return MetagameContext.Event;
            }

            if (this.ShouldPlayRanked())
            {
                return MetagameContext.Ranked;
            }

            return MetagameContext.Story;
        }

        private bool ShouldGetReward()
        {
            return false;
        }

        private bool ShouldGetGacha()
        {
            return false;
        }

        private bool ShouldBuyOffer()
        {
            return false;
        }

        private bool ShouldPlayStory()
        {
            var possibleNextCup = this.cupCache.Record.NextCupIdOrNull(CupStars.Three);
            if (possibleNextCup is null)
            {
                // A null next cup means there is no cup to suggest.
                return false;
            }

            if (this.playerCache.Energy <= 0)
            {
                return false;
            }

            if (this.kartCache.GetBestKart().ReachedMaxLevel == true)
            {
                return false;
            }

            var karts = this.kartCache.SortByBest(this.kartCache.KartIds);
            var recommendedCC = this.gmConfig.CupConfig.CupById(possibleNextCup).CCRecommended;
            // Karts come from SortByBest, so the strongest count first. At most as many karts as
            // the player's level allows are counted, each contributing the upgrade CC for its
            // quality.
            var totalCC = karts.Select(kId => this.kartCache.GetKart(kId)).Take(Math.Min(karts.Length, this.gmConfig.GetMaxKarts(this.playerCache.Level)))
                .ToArray().Sum(k => this.upgradeConfig.CC(k.Quality));
            // The team needs 95% of the cup's recommended CC: with 1000 recommended, 950 passes
            // and 940 fails.
            if (totalCC < recommendedCC * 0.95)
            {
                return false;
            }

            return true;
        }

        private bool ShouldPlayRanked()
        {
            var bestKart = this.kartCache.GetBestKart();
            if (bestKart.ReachedMaxLevel)
            {
                return false;
            }

            // Bits still missing before the best kart reaches its target level.
            var kartNeededBits = bestKart.TargetLevelBits - bestKart.LevelBits;
            // Ranked is suggested only when the player can't pay for those bits. With a multiplier
            // of 10 and 50 bits missing, 500 soft or more rules ranked out.
            if (this.playerCache.Soft >= this.itemConfig.SoftCostMultiplier() * kartNeededBits)
            {
                return false;
            }

            // At least three karts must be off cooldown.
            if (this.kartCache.GetKarts(this.kartCache.KartIds.ToArray()).Count(k => !k.IsOnCooldown) < 3)
            {
                return false;
            }

            return true;
        }

        private bool ShouldUpgradeKart()
        {
            var bestKart = this.kartCache.GetBestKart();
            // A kart at max level is suggested for rank-up only if it has a rank left, the
            // inventory holds the rank's upgrade items, and soft covers the rank's cost.
            if (bestKart.ReachedMaxLevel)
            {
                if (bestKart.ReachedMaxRank)
                {
                    return false;
                }

                var rankConfig = this.upgradeConfig.Rank(bestKart.Quality);
                if (!this.inventoryCache.HasItems(rankConfig.NeededUpgradeItems()))
                {
                    return false;
                }
                if (rankConfig.UpgradeSoftCost() > this.playerCache.Soft)
                {
                    return false;
                }

                return true;
            }

            // Otherwise a level-up needs enough bits in the inventory and enough soft for the bit
            // cost. With 30 bits missing, 40 available and a multiplier of 10, it passes at 300
            // soft or more.
            var availableBits = GetAvailableLevelBits();
            if (availableBits <= 0)
            {
                return false;
            }

            var kartNeededBits = bestKart.TargetLevelBits - bestKart.LevelBits;
            if (kartNeededBits > availableBits)
            {
                return false;
            }

            if (this.itemConfig.SoftCostMultiplier() * kartNeededBits > this.playerCache.Soft)
            {
                return false;
            }

            return true;
        }

        private bool ShouldPlayEvent()
        {
            // NOTE: Only block EV cup when SP current cup is a GP
            if (this.cupCache.IsSPStatusOngoing && this.cupCache.SinglePlayerCup.Config.Type == CupTypeConfig.GRAND_PRIX)
            {
                return false;
            }

            // Outside that case, events are suggested once any kart's Rank exceeds 1, or once any
            // kart is at max level with a rank left.
            var anyKartIsUpgradeable = kartCache.Karts.Any(k => k.Rank > 1);
            var anyKartIsRankable = kartCache.Karts.Any(k => k.ReachedMaxLevel && !k.ReachedMaxRank);

            return anyKartIsUpgradeable || anyKartIsRankable;
        }

        private void ClickedCallback()
        {
            // Contexts without a case, such as Gacha, Offer or Rewards, make a click do nothing.
            switch (this.context)
            {
                case MetagameContext.Story:
                    // Story and Event both resume the single-player cup first when one is in
                    // progress.
                    if (this.cupCache.IsSPStatusOngoing)
                    {
                        this.wireframe.PresentCurrentSPCup();
                    }
                    else
                    {
                        this.wireframe.PresentStory();
                    }
                    break;

                case MetagameContext.Ranked:
                    this.wireframe.PresentRanked();
                    break;

                case MetagameContext.Upgrade:
                    // The best kart is read at click time, not when the context was chosen.
                    this.wireframe.PresentUpgrade(this.kartCache.GetBestKart().Id);
                    break;

                case MetagameContext.Event:
                    if (this.cupCache.IsSPStatusOngoing)
                    {
                        this.wireframe.PresentCurrentSPCup();
                    }
                    else
                    {
                        this.wireframe.PresentEvents();
                    }
                    break;

                case MetagameContext.Store:
                    this.wireframe.PresentStore(StoreViewController.StoreTab.Iap);
                    break;
            }
        }

        private Sprite ContextSprite(MetagameContext ctx)
        {
            if (ctx == MetagameContext.Disable)
            {
                return null;
            }

            var spriteName = string.Empty;
            if (ctx == MetagameContext.Story)
            {
                spriteName = "levelUpBasic5";
            }
            else if (ctx == MetagameContext.Ranked)
            {
                spriteName = "soft";
            }
            else if (ctx == MetagameContext.Upgrade)
            {
                spriteName = "_context_upgrade";
            }
            else if (ctx == MetagameContext.Event)
            {
                spriteName = "rankUpBasic5";
            }
            else if (ctx == MetagameContext.Store)
            {
                spriteName = "_context_store";
            }

            return this.assetsConfig.MetagameItems.GetItemSprite(spriteName);
        }

        void IDataProvider.RequestUpdate()
        {
            this.SetMetagameContext(this.GetCurrentMetagameContext());
        }

        private int GetAvailableLevelBits()
        {
            // Sums BitValue times Amount over every level item: bit values 5 and 10, held 3 and 2
            // times, give 35. Each value is cast to LevelItem.
            return this.inventoryCache.LevelItems.Values.Sum(li => ((LevelItem)li).BitValue * li.Amount);
        }
    }
}
