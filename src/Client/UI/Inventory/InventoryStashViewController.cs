/*
 * Shows the player's stash, meaning items and rewards waiting to be claimed, in tabs by StashType,
 * and sends claim requests for selected items or for every item that fits. On present it wires the
 * view, follows inventory cache updates, and fetches the remote inventory. It then sorts the
 * inventory's stash entries into a local Stash by item category. UpdateCells rebuilds the grid for
 * the current tab. The cell factories write each cell's index back into its StashItem, which
 * OnUpdate uses to refresh expiry timers and drop expired entries. Each claim shows a requesting
 * overlay. The response handler removes the claimed entries, updates the caches, rebuilds the
 * cells and closes the overlay.
 */
using System;
using System.Linq;
using BRIBEVEL.Kart.Client.Metagame;
using BRIBEVEL.Kart.Client.UI.Common;
using BRIBEVEL.Kart.Client.UI.Framework;
using BRIBEVEL.Kart.Utils;
using UnityEngine;

namespace BRIBEVEL.Kart.Client.UI.Inventory {
    public class InventoryStashViewController : RootViewController<InventoryStashView>, ICellCollectionDelegate {
        private readonly ClientFactory clientFactory;
        private readonly InventoryCache inventoryCache;
        private readonly PlayerCache playerCache;
        private readonly TaskCache taskCache;
        private readonly ViewFactory vFactory;
        private readonly MetagameItemConfig itemConfig;
        private CellCollectionController cellController;
        /// <summary>
        /// The Level tab is shown first. Selecting the tab that is already current is ignored.
        /// </summary>
        private StashType currentStashType = StashType.Level;
        /// <summary>
        /// A local copy of the remote stash, cleared and refilled on each GetInventory response.
        /// </summary>
        private readonly Stash stash;

        public InventoryStashViewController(GameObject viewPrefab, SceneWireframe wireframe,
            PlayerCache playerCache, TaskCache taskCache,
            ViewFactory vFactory, ClientFactory clientFactory, InventoryCache inventoryCache,
            MetagameItemConfig itemConfig) : base(viewPrefab, wireframe) {
            this.vFactory = vFactory;
            this.clientFactory = clientFactory;
            this.playerCache = playerCache;
            this.taskCache = taskCache;
            this.inventoryCache = inventoryCache;
            this.itemConfig = itemConfig;
            stash = new Stash();
        }

        private void SetupView() {
            View.Setup(OnUpdate, OnTabSelection, OnClaim, OnClaimMax);
            // Passes this controller as the delegate, so selection checks and cell updates come
            // back through the ICellCollectionDelegate methods.
            cellController = new CellCollectionController(-1, this, View.CellCollection);
        }

        public override void OnPresent() {
            SetupView();
            // The initial manual call makes the tab state current right away. OnDismiss removes
            // the subscription.
            inventoryCache.CacheUpdated += InventoryCacheUpdated;
            InventoryCacheUpdated();
            // The overlay stays up until the success handler or the error handler dismisses it.
            Wireframe.PresentRequesting();
            clientFactory.InventoryClient.GetInventory(res => {
                OnReceiveRemoteStash(res.Inventory.Stash, res.Inventory.RewardStash);
            }, OnReceiveRemoteStashError);
        }

        public override void OnDismiss() {
            inventoryCache.CacheUpdated -= InventoryCacheUpdated;
        }

        private void OnReceiveRemoteStash(Protos.Stash itemStash, Protos.RewardStash rewardStash) {
            // Clearing first keeps a repeated response from duplicating entries.
            stash.Reset();
            if (itemStash != null) {
                foreach (Protos.StashInstance stashInstance in itemStash.Items) {
                    // An item id that matches none of the three categories is not added to the
                    // local stash.
                    if (itemConfig.IsLevelItem(stashInstance.ItemId)) {
                        stash.AddLevel(stashInstance);
                    } else if (itemConfig.IsRankItem(stashInstance.ItemId)) {
                        stash.AddRank(stashInstance);
                    } else if (itemConfig.IsConsumableItem(stashInstance.ItemId)) {
                        stash.AddConsumable(stashInstance);
                    }
                }
            }

            if (rewardStash != null) {
                foreach (Protos.RewardStashInstance rewardInstance in rewardStash.Rewards) {
                    stash.AddReward(rewardInstance);
                }
            }

            Wireframe.DismissRequesting();
            UpdateCells();
        }

        private void OnReceiveRemoteClaimError(string code) {
            OnReceiveRemoteStashError(code);
        }

        private void OnReceiveRemoteStashError(string code) {
            // On error only the overlay closes, so the stash and the cells keep their previous
            // contents.
            Wireframe.DismissRequesting();
        }

        public override void OnApplicationFocus(bool focus) {
        }

        public override void OnApplicationPause(bool pause) {
        }

        bool ICellCollectionDelegate.CanSelectCell(int tag) {
            // Rank, consumable and reward cells can never be selected.
            if (currentStashType != StashType.Level) {
                // can only claim level items
                return false;
            }

            int selectedCount = cellController.SelectedCells.Length;
            // Counts the new pick together with those already selected. For example, with 2 cells
            // selected it asks whether 3 level items fit.
            return inventoryCache.CanAddLevelItems(selectedCount + 1);
        }

        void ICellCollectionDelegate.OnCellsUpdated(int tag) {
            UpdateViewInformation();
        }

        private void UpdateViewInformation() {
            View.UpdateTabsState(currentStashType);
        }

        private void InventoryCacheUpdated() {
            UpdateViewInformation();
        }

        /// <summary>
        /// Each cell's Index is its position in the tab's list. CreateCellView and ClaimTaskReward
        /// use it to find the item again.
        /// </summary>
        private void UpdateCells() {
            var cells = new System.Collections.Generic.List<Cell>();
            var index = 0;
            foreach (StashItem stashItem in stash.StashByType(currentStashType)) {
                // InvalidCellIndex means no cell is showing this item; CreateCellView sets the real index
                // once the cell is built.
                stashItem.CellIndex = StashItem.InvalidCellIndex;
                cells.Add(new Cell {
                    ItemId = stashItem.ItemId,
                    Index = index
                });
                index++;
            }

            // Reward entries use a single-column grid and a separate cell factory.
            if (currentStashType == StashType.Reward) {
                View.SetSingleCollumnGrid(true);
                cellController.Reset(cells.ToArray(), CreateRewardCellView, CellTransition.Scale);
            } else {
                View.SetSingleCollumnGrid(false);
                cellController.Reset(cells.ToArray(), CreateCellView, CellTransition.Scale);
            }
        }

        /// <summary>
        /// Passed to the view as its update callback. It refreshes the timers shown on item cells
        /// and removes expired entries.
        /// </summary>
        private void OnUpdate() {
            var resetCells = false;
            // cache it because cells will loose their index after being update. The cells are the ones to manage the CellIndex
            foreach (StashItem stashItem in stash.StashByType(currentStashType).ToList()) {
                // The type pattern skips anything that is not a MetagameItemCellView, such as
                // reward cells.
                if (cellController.view.Cell(stashItem.CellIndex) is MetagameItemCellView cell) {
                    cell.SetValue(TimeFormatter.FormatDuration(stashItem.ExpirationTimestamp));
                }

                if (!stashItem.HasExpired()) {
                    continue;
                }

                // Removing inside the loop works because the loop walks a ToList copy. Cells are
                // rebuilt once after the loop, not once per item.
                stash.Remove(currentStashType, stashItem);
                resetCells = true;
            }

            if (resetCells) {
                UpdateCells();
            }
        }

        private void OnTabSelection(StashType stashType) {
            if (currentStashType == stashType) {
                return;
            }

            currentStashType = stashType;
            // The claim button shows only on the Level tab, the only tab whose cells can be
            // selected.
            View.SetClaimVisible(stashType == StashType.Level);
            UpdateCells();
        }

        private void OnClaim() {
            Cell[] selectedCells = cellController.SelectedCells;
            if (selectedCells.Length < 1) {
                View.ShowFeedbackMessage("Select items to claim!");
                return;
            }

            // Maps each selected cell's Index back to its stash entry, and claims that entry by
            // instance id.
            string[] instanceIdsToClaim = selectedCells.Select(cell => stash.GetByCell(currentStashType, cell.Index).InstanceId).ToArray();

            // The tab is captured so the response removes entries from the tab that was claimed,
            // even if the user switches tabs before it arrives.
            StashType stashType = currentStashType;
            Wireframe.PresentRequesting();
            clientFactory.InventoryClient.ClaimStashItemsById(instanceIdsToClaim,
                res => OnRemoteClaim(res, stashType, instanceIdsToClaim), OnReceiveRemoteClaimError);
        }

        /// <summary>
        /// Claims every entry in the current tab that fits in the inventory. An empty result only
        /// shows feedback, and no request is sent.
        /// </summary>
        private void OnClaimMax() {
            var instanceIdsToClaim = new System.Collections.Generic.List<string>();
            var itemMap = new ItemAmountMap();

            foreach (StashItem stashItem in stash.StashByType(currentStashType)) {
                // Reward entries have no ItemId: they are claimed without the capacity check.
                if (currentStashType == StashType.Reward) {
                    instanceIdsToClaim.Add(stashItem.InstanceId);
                    continue;
                }

                // Counts picks of the same item in this pass, and level items together; for example,
                // with room for 2 more of an item and 3 in the stash, only the first 2 are claimed.
                if (!inventoryCache.CanAdd(new ItemAmountMap(itemMap) { [stashItem.ItemId] = itemMap.GetAmount(stashItem.ItemId) + 1 })) {
                    continue;
                }

                // Counted only after the check passes, so skipped entries use no capacity.
                itemMap.Increase(stashItem.ItemId);
                instanceIdsToClaim.Add(stashItem.InstanceId);
            }

            if (instanceIdsToClaim.Count < 1) {
                View.ShowFeedbackMessage("Couldn't claim items.");
                return;
            }

            StashType stashType = currentStashType;
            Wireframe.PresentRequesting();

            // The reward tab uses the reward endpoint. The response type picks the matching
            // OnRemoteClaim overload.
            if (stashType != StashType.Reward) {
                clientFactory.InventoryClient.ClaimStashItemsById(instanceIdsToClaim.ToArray(),
                    res => OnRemoteClaim(res, stashType, instanceIdsToClaim), OnReceiveRemoteClaimError);
            } else {
                clientFactory.InventoryClient.ClaimStashRewardsById(instanceIdsToClaim.ToArray(),
                    res => OnRemoteClaim(res, stashType, instanceIdsToClaim), OnReceiveRemoteClaimError);
            }
        }

        /// <summary>
        /// Drops the claimed entries locally, then lets the returned inventory refresh the cache
        /// before the grid is rebuilt.
        /// </summary>
        private void OnRemoteClaim(Protos.InventoryResponse res, StashType stashType, System.Collections.Generic.IEnumerable<string> claimedInstanceIds) {
            foreach (string claimedInstanceId in claimedInstanceIds) {
                StashItem stashItem = stash.GetByInstanceId(stashType, claimedInstanceId);
                stash.Remove(stashType, stashItem);
            }

            inventoryCache.UpdateFromStash(res.Inventory);
            UpdateCells();
            Wireframe.DismissRequesting();
        }

        /// <summary>
        /// For rewards, each claimed id is also removed from the cache's reward stash, and the
        /// granted items and currencies go into the inventory and player caches. A null reward map
        /// grants nothing.
        /// </summary>
        private void OnRemoteClaim(Protos.RewardResponse res, StashType stashType, System.Collections.Generic.IEnumerable<string> claimedInstanceIds) {
            foreach (string claimedInstanceId in claimedInstanceIds) {
                StashItem stashItem = stash.GetByInstanceId(stashType, claimedInstanceId);
                stash.Remove(stashType, stashItem);
                inventoryCache.RemoveRewardFromRewardsStash(claimedInstanceId);
            }

            RewardMap rewards = res.Reward.ToRewardMap();
            rewards?.GiveItemsTo(inventoryCache);
            rewards?.GiveCurrenciesTo(playerCache);
            UpdateCells();
            Wireframe.DismissRequesting();
        }

        private CellView CreateCellView(CellContext ctx) {
            StashItem stashItem = stash.GetByItemIdNoIndex(currentStashType, ctx.ItemId);
            // Each built cell writes its index back into its stash entry. OnUpdate needs that
            // index to find the cell for timer refreshes.
            stashItem.CellIndex = ctx.Index;
            MetagameItemCellView view = vFactory.CreateMetagameItemCellViewWithValue(
                View.GridContent,
                stashItem.ItemId,
                TimeFormatter.FormatDuration(stashItem.ExpirationTimestamp));
            view.SetupInput(ctx.Index, cellController.OnCellClick);
            // The cell can be selected only while one more of this item fits in the inventory.
            view.SetSelectable(inventoryCache.CanAdd(stashItem.ItemId, 1));
            return view;
        }

        private CellView CreateRewardCellView(CellContext ctx) {
            StashItem stashItem = stash.GetByItemIdNoIndex(currentStashType, ctx.ItemId);
            stashItem.CellIndex = ctx.Index;
            //get the name & description of the task
            RewardStashCell view = vFactory.CreateRewardStashCellView(
                View.GridContent,
                taskCache.GetTaskEvent(stashItem.Source.Id).GetTitle(),
                stashItem.Source.GetDescription(),
                stashItem.RewardMap.ToItemAmountMap());
            // The cell's claim button calls ClaimTaskReward with this cell.
            view.SetupActions(ClaimTaskReward);
            return view;
        }

        private void ClaimTaskReward(CellView obj) {
            // The clicked cell's index picks its Cell, and that Cell's Index is the entry's
            // position in the tab list set by UpdateCells.
            int index = cellController.AllCells()[obj.Index].Index;
            StashItem stashItem = stash.StashByType(currentStashType)[index];
            string[] instanceIdsToClaim = {
                stashItem.InstanceId
            };

            Wireframe.PresentRequesting();
            clientFactory.InventoryClient.ClaimStashRewardsById(instanceIdsToClaim,
                res => OnRemoteClaim(res, currentStashType, instanceIdsToClaim), OnReceiveRemoteClaimError);
        }
    }
}
