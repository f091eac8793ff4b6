/*
 * Drives the ranked cups screen. Each time it is presented it fetches tasks, refreshes the
 * inventory when the task cache reports a change, and then builds two cup lists, split by whether
 * each cup's end time has passed. Choosing a cup fills the view with its state, task progress and
 * reward grids. The view's start, leaderboard, rewards and claim actions call handlers that all
 * read selectedCupId. Starting a cup either re-enters an active one or asks for a kart party and
 * starts a new run on the server, and a successful claim updates the caches and rebuilds the whole
 * view.
 */
using UnityEngine;
using System.Collections.Generic;
using BRIBEVEL.Kart.Client.Metagame;
using BRIBEVEL.Kart.Client.UI.Common;
using BRIBEVEL.Kart.Client.UI.Framework;
using System;
using System.Linq;
using Protos;

namespace BRIBEVEL.Kart.Client.UI.GameModes
{

    public class RankedViewController : RootViewController<RankedView>
    {
        private readonly GameModesConfig gmConfig;
        private readonly CupCache cupCache;
        private readonly TaskCache taskCache;
        private readonly TaskClient taskClient;
        private readonly ClientFactory clientFactory;
        private readonly PlayerCache playerCache;
        private readonly InventoryCache inventoryCache;
        private readonly InventoryClient inventoryClient;
        private readonly KartCache kartCache;
        private readonly ViewFactory vFactory;
        private readonly ViewControllerFactory vcFactory;

        /// <summary>
        /// Both are recreated on every SetupView run and fill the regular and flawless reward grids
        /// of the selected cup.
        /// </summary>
        private CellCollectionController regularRewardsCellController;
        private CellCollectionController flawlessRewardsCellController;

        private StorySeasonCellView currentCupsCell;
        private StorySeasonCellView finishedCupsCell;
        /// <summary>
        /// Id of the cup whose details are shown; an empty string means no cup is selected. The
        /// start, leaderboard, rewards and claim handlers all read it.
        /// </summary>
        private string selectedCupId;

        public RankedViewController(GameObject viewPrefab, SceneWireframe wireframe, ViewFactory vFactory, ViewControllerFactory vcFactory, ClientFactory clientFactory, 
            GameModesConfig gmConfig, PlayerCache playerCache, CupCache cupCache, KartCache kartCache, TaskCache taskCache, TaskClient taskClient,
            InventoryCache inventoryCache, InventoryClient inventoryClient) : base(viewPrefab, wireframe)
        {
            this.gmConfig = gmConfig;
            this.vFactory = vFactory;
            this.vcFactory = vcFactory;
            this.clientFactory = clientFactory;
            this.cupCache = cupCache;
            this.playerCache = playerCache;
            this.taskCache = taskCache;
            this.taskClient = taskClient;
            this.kartCache = kartCache;
            this.inventoryCache = inventoryCache;
            this.inventoryClient = inventoryClient;
            selectedCupId = string.Empty;
        }

        private void SetupView()
        {
            regularRewardsCellController = new CellCollectionController(-1, null, View.RewardsCellCollection);
            flawlessRewardsCellController = new CellCollectionController(-1, null, View.FlawlessCellCollection);

            View.ClearRanked();

            // A cup counts as current while its configured end time is still ahead of the UTC
            // clock, and as finished once that time has passed.
            string[] currentCups = cupCache.AllAvailableRankedCupIds.Where(id => cupCache.GetCupConfig(id).EndDateTime > AppDateTime.UtcNow).ToArray();
            currentCupsCell = vFactory.CreateRankedCell(currentCups, SelectCup);
            currentCupsCell.SetTitle("Current cups");
            View.AddRankedCell(currentCupsCell);

            string[] finishedCups = cupCache.AllAvailableRankedCupIds.Where(id => cupCache.GetCupConfig(id).EndDateTime < AppDateTime.UtcNow).ToArray();
            finishedCupsCell = vFactory.CreateRankedCell(finishedCups, SelectCup);
            finishedCupsCell.SetTitle("Finished cups");
            View.AddRankedCell(finishedCupsCell);
            View.ResetCup();
            // Clearing the id before selecting matters because SelectCup ignores the id that is
            // already selected. Without this, a rebuild after a claim would leave the panel
            // showing stale data.
            selectedCupId = string.Empty;

            // With no current cups nothing is selected, and the panel stays on the choose-cup state.
            if (currentCups.Length > 0)
            {
                SelectCup(currentCups[0]);
            }

            // SetupView runs again after every claim, so each handler is removed before it is
            // added and stays subscribed once.
            View.StartCupAction -= OnStartCup;
            View.StartCupAction += OnStartCup;
            View.LeaderboardAction -= ShowLeaderboard;
            View.LeaderboardAction += ShowLeaderboard;
            View.RewardsAction -= ShowRewards;
            View.RewardsAction += ShowRewards;
            View.ClaimAction -= OnClaimRewards;
            View.ClaimAction += OnClaimRewards;
        }

        private void LoadTasks()
        {
            // The requesting overlay covers only the task fetch; it is dismissed before the
            // inventory fetch, so that second request runs without it.
            Wireframe.PresentRequesting(null);
            taskClient.GetAvailableTasks(taskResponse =>
            {
                // When UpdateTasks returns true, the inventory is fetched and cached before the
                // view is built, so reward availability reads the updated stash. Otherwise the
                // view is built from the current caches.
                if (taskCache.UpdateTasks(taskResponse.Tasks))
                {
                    Wireframe.DismissRequesting();
                    
                    inventoryClient.GetInventory((res) => {
                        inventoryCache.UpdateCache(res.Inventory); 
                        SetupView();
                    },
                        OnLoadError
                    );
                }
                else
                {
                    Wireframe.DismissRequesting();
                    SetupView();
                }
            }, OnLoadError);
        }
        
        private void Close() {
            Wireframe.PresentLast();
        }

        /// <summary>
        /// Every presentation reloads the tasks and rebuilds the view from scratch.
        /// </summary>
        public override void OnPresent()
        {
            LoadTasks();
        }

        public override void OnDismiss() { }

        public override void OnApplicationFocus(bool focus) { }

        public override void OnApplicationPause(bool pause) { }

        private void SelectCup(string cupId)
        {
            // Tapping the cup that is already shown is ignored, so the reward grids are not
            // rebuilt on repeated taps.
            if (selectedCupId == cupId)
            {
                return;
            }

            selectedCupId = cupId;
            var cup = gmConfig.CupConfig.CupById(cupId);
            View.SetCup(cup);
            // A cup that is missing from the cache, or that has no proto, is treated as inactive.
            View.SetCupActive(cupCache.GetCup(cupId)?.CupProto?.Active ?? false);
            var taskEvent = taskCache.GetTaskEvent(cupCache.GetCup(cupId).Config.TaskId);
            View.SetCupCompletion(taskEvent.Finished);

            // These are the ids of rewards waiting in the inventory stash for any source of this
            // cup's task event. Their Any() tells the view whether there is something to claim.
            var sourceIdsAvailable = inventoryCache.GetRewardFromSources(taskEvent.GetAllSources()).Select(r => r.Id);
            View.SetCupTaskInfo(taskEvent.GetMilestoneIndex(), taskEvent.Rank.CurrentPoints, taskEvent.GetNextMilestone(), sourceIdsAvailable.Any());
            
            if (cup == null)
            {
                return;
            }

            // Marks only the chosen cup as selected across both lists, by matching each cell's Id.
            foreach (var cupView in finishedCupsCell.GetCupViews().Concat(currentCupsCell.GetCupViews()).ToList())
            {
                var cell = cupView as RankedCupCellView;
                cell.SetSelected(cupId == cell.Id);
            }
            
            //here you hook up the reward controller yo display them
            var regularRewards = new List<Cell>();
            // Each cell carries only an item id, in SortByRelevanceNew order; the quantity is
            // looked up again in the dictionary when each cell view is created.
            foreach (var pair in cup.RegularRewards.SortByRelevanceNew())
            {
                regularRewards.Add(new Cell() {ItemId = pair.Key});
            }

            regularRewardsCellController.Reset(regularRewards.ToArray(),
                (ctx) =>
                {
                    var cellView = vFactory.CreateMetagameItemCellViewWithValue(View.RewardsGridContent, ctx.ItemId, cup.RegularRewards[ctx.ItemId]);
                    CellView.EnableTooltip(cellView, ctx, regularRewardsCellController, Wireframe);
                    return cellView;
                }, CellTransition.Scale);
            
            // The milestone grid is hidden when the cup has no regular rewards, and the flawless
            // rewards drive the rank grid below in the same way.
            View.SetMilestonerRewardsVisible(regularRewards.Count > 0);

            var flawlessRewards = new List<Cell>();
            foreach (var pair in cup.FlawlessRewards.SortByRelevanceNew())
            {
                flawlessRewards.Add(new Cell() {ItemId = pair.Key});
            }

            flawlessRewardsCellController.Reset(flawlessRewards.ToArray(),
                (ctx) =>
                {
                    var cellView = vFactory.CreateMetagameItemCellViewWithValue(View.FlawlessGridContent, ctx.ItemId, cup.FlawlessRewards[ctx.ItemId]);
                    CellView.EnableTooltip(cellView, ctx, flawlessRewardsCellController, Wireframe);
                    return cellView;
                }, CellTransition.Scale);
            
            View.SetRankRewardsVisible(flawlessRewards.Count > 0);
        }

        private void ShowRewards()
        {
            // Both popups find the task event through the selected cup's configured task id at the
            // moment of the tap.
            var taskEvent = taskCache.GetTaskEvent(cupCache.GetCup(selectedCupId).Config.TaskId);
            var vc = vcFactory.CreateRewardsPopupViewController(Wireframe, taskEvent);
            vc.PresentOver(Wireframe.CurrentViewController);
        }

        private void ShowLeaderboard()
        {
            var taskEvent = taskCache.GetTaskEvent(cupCache.GetCup(selectedCupId).Config.TaskId);
            var vc = vcFactory.CreateLeaderBoardPopupViewController(Wireframe, taskEvent);
            vc.PresentOver(Wireframe.CurrentViewController);
        }

        private void OnStartCup()
        {
            // Covers the empty value that the constructor and SetupView set while no cup is
            // selected.
            if (string.IsNullOrWhiteSpace(selectedCupId))
            {
                View.FeedbackOverlay.ShowMessage("Select a cup!");
                return;
            }

            // An active cup is re-entered directly, with no party choice; only a new run needs
            // free karts.
            if (cupCache.IsCupActive(selectedCupId))
            {
                cupCache.EnterCup(selectedCupId);
                Wireframe.PresentCurrentMPCup();
            }
            else
            {
                // At least three karts must be off cooldown. For example, with five karts of which
                // three are cooling down, only two are free, so the popup is shown.
                if (kartCache.GetKarts(kartCache.KartIds.ToArray()).Count(k => k.IsOnCooldown == false) < 3)
                {
                    Wireframe.PresentPopup("Cant enter this cup", "Not enough karts to enter cup. Get more karts from store or wait for karts to recover from cooldown", "OK");
                    return;
                }
                // The callback reads the selectedCupId field when the party is confirmed, not when
                // the selection opens. The number of karts offered comes from the player's level.
                Wireframe.PresentPartySelection(selectedCupId, kartCache.KartIds, selectedKartIds => { StartNewCup(selectedCupId, selectedKartIds); }, gmConfig.GetMaxKarts(playerCache.Level));
            }
        }

        private void StartNewCup(string cupId, List<string> kartIds)
        {
            Wireframe.PresentRequesting(null);
            clientFactory.CupClient.StartRankedCup(cupId, kartIds, () =>
            {
                Wireframe.DismissRequesting();
                Wireframe.PresentCurrentMPCup();
            });
        }

        private void OnClaimRewards()
        {
            Wireframe.PresentRequesting(null);

            // Uses the same stash query SelectCup uses to decide whether anything can be claimed.
            // The exact id array is captured so the success handler removes precisely the ids that
            // were sent.
            string[] instanceIdsToClaim = inventoryCache.GetRewardFromSources(taskCache.GetTaskEvent(cupCache.GetCup(selectedCupId).Config.TaskId).GetAllSources())
                .Select(r => r.Id).ToArray();
            inventoryClient.ClaimStashRewardsById(instanceIdsToClaim, 
                (res) => OnRemoteClaim(res, instanceIdsToClaim),
                OnReceiveRemoteClaimError
            );
        }

        private void OnReceiveRemoteClaimError(string error)
        {
            Wireframe.DismissRequesting();
            Wireframe.PresentPopup("Error", $"Error claiming the rewards. Try again later.", "OK");
        }

        private void OnRemoteClaim(RewardResponse res, string[] claimedInstanceId)
        {
            // The claimed ids are removed from the stash before SetupView, so the rebuilt panel
            // reports nothing left to claim for this cup. A null reward map skips granting items
            // and currencies.
            inventoryCache.RemoveRewardsFromRewardsStash(claimedInstanceId);
            var rewardMap = res.Reward.ToRewardMap();
            rewardMap?.GiveItemsTo(inventoryCache);
            rewardMap?.GiveCurrenciesTo(playerCache);
            
            // SetupView clears and recreates all cup cells and selects the first current cup
            // again, even if a finished cup was shown before.
            SetupView();
            Wireframe.DismissRequesting();
        }

        private void OnLoadError(string error)
        {
            Wireframe.DismissRequesting();
            // Closing the error popup returns to the previously presented screen through
            // PresentLast.
            Wireframe.PresentPopup("Error", "Error loading ranked cups\nTry again later.", "OK", Close);
        }
    }
}
