/*
 * Builds the level-up popup. When presented, it adds up the rewards of every level gained, shows
 * one grid cell per item, or shows the no-rewards label when nothing was earned. The shared
 * rewardItemMap must be filled before the grid is reset, because CreateCell reads each item's
 * amount from it. The view's OK button closes the popup.
 */
using System.Collections.Generic;
using UnityEngine;
using BRIBEVEL.Kart.Client.Metagame;
using BRIBEVEL.Kart.Client.UI.Common;
using BRIBEVEL.Kart.Client.UI.Framework;

namespace BRIBEVEL.Kart.Client.UI.Common
{
    public class LevelUpPopupViewController : CloseableViewController<LevelUpPopupView>
    {
        private readonly PlayerConfig playerConfig;
        private readonly ViewFactory  vFactory;

        private readonly int previousLevel;
        private readonly int newLevel;

        private readonly CellCollectionController rewardCellController;
        private ItemAmountMap rewardItemMap;

        public LevelUpPopupViewController(GameObject viewPrefab, ViewFactory vFactory, PlayerConfig playerConfig, int previousLevel, int newLevel) : base(viewPrefab)
        {
            this.vFactory     = vFactory;
            this.playerConfig = playerConfig;
            this.previousLevel = previousLevel;
            this.newLevel      = newLevel;
            this.rewardCellController = new CellCollectionController(-1, null, View.CellCollection);
        }

        private void SetupView()
        {
            // Close is passed as the OK callback, so pressing OK closes this popup.
            View.Setup(Close, previousLevel, newLevel);

            // Create all the reward items
            rewardItemMap = new ItemAmountMap();
            // The loop counts down from newLevel and stops above previousLevel, so each gained
            // level counts once. For example, going from 3 to 5 adds the rewards of levels 5 and
            // 4. If newLevel is not above previousLevel, the map stays empty.
            for (int currentLevel = newLevel; currentLevel > previousLevel; currentLevel--)
            {
                ItemAmountMap itemsRewardedInLevel = playerConfig.GetLevelUpReward(currentLevel).ToItemAmountMap();
                rewardItemMap.Absorb(itemsRewardedInLevel);
            }

            bool hasRewards = rewardItemMap.Count > 0;
            if (hasRewards)
            {
                List<Cell> cells = new List<Cell>();
                foreach (var itemAmount in rewardItemMap)
                {
                    // A cell holds only the item id, and its amount is looked up later in
                    // CreateCell.
                    cells.Add(new Cell{ ItemId = itemAmount.Key });
                }

                // Reset calls CreateCell for the cells, which relies on rewardItemMap being
                // complete at this point.
                rewardCellController.Reset(cells.ToArray(), CreateCell, CellTransition.Scale);
            }

            View.SetNoRewardsVisible(!hasRewards);
        }

        public override void OnPresent()
        {
            SetupView();
        }

        public override void OnDismiss()
        {
            // We do nothing
        }

        private CellView CreateCell(CellContext ctx)
        {
            // The new cell is parented under the grid content and shows the combined amount for
            // its item id.
            return vFactory.CreateMetagameItemCellViewWithValue(View.GridContent, ctx.ItemId, rewardItemMap[ctx.ItemId]);
        }
    }
}
