/*
 * Controls the rewards popup of one task event, listing its milestone rewards or its rank rewards
 * in a cell grid and letting the player claim them. Presenting either shows the milestone tab or,
 * for an event that is neither ongoing nor has its rank loaded, first fetches the ranking from the
 * server. Each tab switch rebuilds all cells through the cell controller, whose creators read the
 * event by cell index and check the inventory stash for a claimable reward. A claim sends one
 * stash instance id to the server and, on success, updates the caches and rebuilds the current
 * tab.
 */
using BRIBEVEL.Kart.Client.Metagame;
using System;
using System.Collections.Generic;
using Protos;
using BRIBEVEL.Kart.Client.UI.Common;
using BRIBEVEL.Kart.Client.UI.Framework;
using BRIBEVEL.Kart.Client.UI.Tasks.Source.Tasks;
using UnityEngine;

namespace BRIBEVEL.Kart.Client.UI.Tasks.Source.Rewards
{
    public class RewardsPopupViewController : CloseableViewController<RewardsPopupView>, ICellCollectionDelegate
    {
        public enum RewardsTab
        {
            Milestone,
            Rank,
            None
        }

        private readonly ViewFactory vFactory;
        private readonly TaskEvent taskEvent;
        private readonly CellCollectionController cellController;
        private readonly InventoryClient inventoryClient;
        private readonly RankingClient rankingClient;
        private readonly InventoryCache inventoryCache;
        private readonly PlayerCache playerCache;
        private readonly SceneWireframe wireframe;
        /// <summary>
        /// None means no tab has been shown yet; OnPresent uses it to pick the first tab once, and
        /// PresentTab throws if asked to show it.
        /// </summary>
        private RewardsTab currentTab = RewardsTab.None;

        public RewardsPopupViewController(
            GameObject viewPrefab,
            ViewFactory vFactory,
            TaskEvent taskEvent,
            InventoryCache inventoryCache,
            PlayerCache playerCache,
            InventoryClient inventoryClient,
            RankingClient rankingClient,
            SceneWireframe wireframe
        ) : base(viewPrefab)
        {
            this.vFactory = vFactory;
            this.taskEvent = taskEvent;
            this.inventoryClient = inventoryClient;
            this.inventoryCache = inventoryCache;
            this.playerCache = playerCache;
            this.rankingClient = rankingClient;
            this.wireframe = wireframe;
            
            // The collection gets tag -1, and this controller is the delegate that answers
            // CanSelectCell and OnCellsUpdated.
            this.cellController = new CellCollectionController(-1, this, View.CellCollection);

            SetupView();
        }
        
        private void SetupView()
        {
            View.Close += Close;
            View.TabSelectAction += PresentTab;
        }

        public override void OnPresent()
        {
            // if we load a past event and we are here, we need to ask for the ranking
            if (taskEvent.Ongoing || taskEvent.Rank.RankIsLoaded)
            {
                // Presenting again keeps the tab the player was on instead of resetting to
                // milestones.
                if (currentTab == RewardsTab.None)
                {
                    PresentTab(RewardsTab.Milestone);
                }
            }
            else
            {
                LoadRanking();
            }
        }
        
        private void LoadRanking()
        {
            wireframe.PresentRequesting();
            // On success the milestone tab is shown whatever tab was current; on failure the popup
            // closes before the error popup appears; the requesting indicator is dismissed on both
            // paths.
            rankingClient.GetTaskRanking(taskEvent, (response) =>
            {
                wireframe.DismissRequesting();
                PresentTab(RewardsTab.Milestone);
            }, () =>
            {
                wireframe.DismissRequesting();
                Close();
                wireframe.PresentPopup("Error", "Could not load ranking", "OK", null);
            });
        }

        public override void OnDismiss()
        {
        }

        private void PresentTab(RewardsTab tab)
        {
            currentTab = tab;
            switch (currentTab)
            {
                case RewardsTab.Milestone:
                    HandleViews(CreateMilestoneCellView, taskEvent.GetMilestonesCount());
                    break;
                case RewardsTab.Rank:
                    HandleViews(CreateRankCellView, taskEvent.Rank.GetRankCount());
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            View.UpdateTabsState(currentTab);
        }

        /// <summary>
        /// Builds one cell per row, all carrying the event id, so rows differ only by the index
        /// that the cell creators read; three milestones give three cells with the same ItemId. The
        /// count is the milestone count or the rank count, depending on the tab.
        /// </summary>
        private void HandleViews(Func<CellContext, CellView> createCellView, int milestones)
        {
            var cells = new List<Cell>();
            for (int i = 0; i < milestones; i++)
            {
                cells.Add(new Cell {ItemId = taskEvent.Id});
            }

            cellController.Reset(cells.ToArray(), createCellView);
        }
        

        private CellView CreateRankCellView(CellContext cellContext)
        {
            int rank = cellContext.Index;
            
            // Only the single rank source is checked, so the claim button appears on at most one
            // row: the one whose index equals the player's rank tier, such as row 2 for tier 2.
            bool hasReward = inventoryCache.GetRewardFromSource(taskEvent.GetRankSource()) != null;
            
            var rankCell = vFactory.CreateRankRewardInfoCellView(View.CellCollectionContent, Rank.GetRankString(rank), taskEvent.Rank.GetUserRankString(),
                taskEvent.Rank.GetPlayerRankTier() == rank &&  hasReward,
                taskEvent.Rank.GetRewardsByRank(rank));
            
            rankCell.SetupActions(OnClaimAction);
            
            return rankCell;
        }

        private CellView CreateMilestoneCellView(CellContext cellContext)
        {
            // The label counts from 1, while the milestone value is looked up by the zero-based
            // index and then keys its source, achieved points and rewards.
            int milestoneIndex = cellContext.Index + 1;
            
            int milestone = taskEvent.GetMilestoneByIndex(cellContext.Index);

            bool hasReward = inventoryCache.GetRewardFromSource(taskEvent.GetSource(milestone)) != null;
            
            var rewardCell = vFactory.CreateMilestoneRewardInfoCellView(
                    View.CellCollectionContent, milestoneIndex, taskEvent.GetAchievedMilestonePoints(milestone), 
                    milestone, hasReward, taskEvent.GetRewardsByMilestone(milestone));
            
            rewardCell.SetupActions(OnClaimAction);
            
            return rewardCell;
        }

        private void OnClaimAction(CellView obj)
        {
            // we use collection view index to get the id from our cells saved on id
            int index = cellController.AllCells()[obj.Index].Index;

            string instanceIdToClaim;
            
            // The stash reward is looked up again at claim time by tab: the milestone row's own
            // source, or the single rank source.
            if (currentTab == RewardsTab.Milestone)
            {
                int milestone = taskEvent.GetMilestoneByIndex(index);
                instanceIdToClaim = inventoryCache.GetRewardFromSource(taskEvent.GetSource(milestone)).Id;
            }
            else // RewardsTab.Rank
            {
                instanceIdToClaim = inventoryCache.GetRewardFromSource(taskEvent.GetRankSource()).Id;
            }

            inventoryClient.ClaimStashRewardsById(new []{ instanceIdToClaim }, res => 
                {
                    OnRemoteClaim(res, instanceIdToClaim);
                }, OnReceiveRemoteClaimError);
        }

        private void OnReceiveRemoteClaimError(string error)
        {
        }

        private void OnRemoteClaim(RewardResponse res, string claimedInstanceId)
        {
            // The claimed instance leaves the stash before the granted items and currencies are
            // added; a null reward map grants nothing, and rebuilding the tab refreshes every
            // claim button.
            inventoryCache.RemoveRewardFromRewardsStash(claimedInstanceId);
            var rewards = res.Reward.ToRewardMap();
            rewards?.GiveItemsTo(inventoryCache);
            rewards?.GiveCurrenciesTo(playerCache);
            PresentTab(currentTab);
        }
        
        /// <summary>
        /// Every cell may be selected, whatever the tag.
        /// </summary>
        public bool CanSelectCell(int tag) => true;

        public void OnCellsUpdated(int tag)
        {
        }
    }
}
