/*
 * Drives the root tasks screen, which lists task events under an ongoing tab and a finished tab
 * and opens popups for points, rewards and the leaderboard. Each present re-subscribes to the view
 * and fetches the available tasks from the server, plus the inventory when UpdateTasks returns
 * true; it then sets the tab counts and shows the first tab. Every tab switch rebuilds all cells
 * from the task ids in the cache, and cell actions find their task by mapping the cell's index
 * back to the stored cell's ItemId. Claiming sends every stash reward of an event in one request
 * and rebuilds the tab on success.
 */
using BRIBEVEL.Kart.Client.Metagame;
using System;
using System.Collections.Generic;
using System.Linq;
using Protos;
using BRIBEVEL.Kart.Client.UI.Framework;
using BRIBEVEL.Kart.Client.UI.Common;
using UnityEngine;

namespace BRIBEVEL.Kart.Client.UI.Tasks.Source.Tasks
{
    public class TasksViewController : RootViewController<TasksView>, ICellCollectionDelegate
    {
        public enum TasksTab
        {
            Ongoing,
            Finished,
            None
        }

        private readonly ViewFactory vFactory;
        private readonly ViewControllerFactory vcFactory;
        private readonly TaskCache taskCache;
        private readonly InventoryCache inventoryCache;
        private readonly InventoryClient inventoryClient;
        private readonly TaskClient taskClient;
        private readonly PlayerCache playerCache;

        private readonly CellCollectionController cellController;

        /// <summary>
        /// None until the first load finishes; SetupView picks the ongoing tab only while it is
        /// None, and PresentTab throws for it.
        /// </summary>
        private TasksTab currentTab = TasksTab.None;

        public TasksViewController(
            GameObject viewPrefab,
            ViewFactory vFactory,
            ViewControllerFactory vcFactory,
            TaskCache taskCache,
            PlayerCache playerCache,
            InventoryCache inventoryCache,
            InventoryClient inventoryClient,
            TaskClient taskClient,
            SceneWireframe wireframe
        ) : base(viewPrefab, wireframe)
        {
            this.vFactory = vFactory;
            this.vcFactory = vcFactory;
            this.taskCache = taskCache;
            this.playerCache = playerCache;
            this.inventoryCache = inventoryCache;
            this.inventoryClient = inventoryClient;
            this.taskClient = taskClient;

            // Views are wired in the constructor, re-wired in OnPresent and unwired in OnDismiss,
            // so the subscriptions stay balanced across present and dismiss.
            this.cellController = new CellCollectionController(-1, this, View.CellCollection);

            View.Close += Close;
            View.TabSelectAction += PresentTab;
        }

        private void LoadTasks()
        {
            Wireframe.PresentRequesting();
            // The requesting indicator is dismissed as soon as the tasks arrive, so the inventory
            // fetch that follows a true UpdateTasks runs without it; both paths end in SetupView.
            taskClient.GetAvailableTasks((response) =>
            {
                if (taskCache.UpdateTasks(response.Tasks))
                {
                    Wireframe.DismissRequesting();
                    inventoryClient.GetInventory((res) =>
                    {
                        inventoryCache.UpdateCache(res.Inventory);
                        SetupView();
                    }, OnLoadTasksError);
                }
                else
                {
                    Wireframe.DismissRequesting();
                    SetupView();
                }
            }, OnLoadTasksError);
        }

        private void SetupView()
        {
            View.SetupCountLabel(taskCache.GetFinishedTasksIds().Count, taskCache.GetOngoingTasksIds().Count);
            // Later loads refresh the counts but keep the current tab and its cells as they are.
            if (currentTab == TasksTab.None)
            {
                PresentTab(TasksTab.Ongoing);
            }
        }

        private void Close()
        {
            // Closing returns to the screen that the wireframe presented last; the load error
            // popup also uses this as its OK action.
            Wireframe.PresentLast();
        }

        public override void OnPresent()
        {
            // Removing each handler before adding it leaves a single subscription, even though the
            // constructor already added them.
            View.Close -= Close;
            View.Close += Close;
            View.TabSelectAction -= PresentTab;
            View.TabSelectAction += PresentTab;
            LoadTasks();
        }

        private void PresentTab(TasksTab tab)
        {
            currentTab = tab;
            switch (currentTab)
            {
                case TasksTab.Ongoing:
                    HandleViews(taskCache.GetOngoingTasksIds(), CreateOngoingCellView);
                    break;
                case TasksTab.Finished:
                    HandleViews(taskCache.GetFinishedTasksIds(), CreateFinishedCellView);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            View.UpdateTabsState(currentTab);
        }

        /// <summary>
        /// Each cell stores its task id as ItemId; the tab's creator reads it back through
        /// cellContext.ItemId, and the click handlers read it through AllCells by index.
        /// </summary>
        private void HandleViews(List<string> tasksIds, Func<CellContext, CellView> createCellView)
        {
            var cells = new List<Cell>();
            foreach (var tasksId in tasksIds)
            {
                cells.Add(new Cell {ItemId = tasksId});
            }

            cellController.Reset(cells.ToArray(), createCellView);
        }

        private CellView CreateOngoingCellView(CellContext cellContext)
        {
            return CreateCellView(taskCache.GetTaskEvent(cellContext.ItemId), cellContext, false);
        }

        private CellView CreateFinishedCellView(CellContext cellContext)
        {
           return CreateCellView(taskCache.GetTaskEvent(cellContext.ItemId), cellContext, true);
        }
    
        private CellView CreateCellView(TaskEvent taskEvent, CellContext cellContext, bool finished = false)
        {
            // The claim flag is set when the stash holds a reward from any of the event's sources.
            bool hasRewardToClaim = inventoryCache.GetRewardFromSources(taskEvent.GetAllSources()).Length > 0;
            
            var tasksCellView = vFactory.CreateTasksCellView(View.CellCollectionContent, taskEvent, hasRewardToClaim);
            tasksCellView.SetupInput(cellContext.Index, OnCellClick);
            // OnMoreRewardsInfo fills two of the five action slots, so both of those buttons open
            // the same rewards popup.
            tasksCellView.SetupActions(OnMorePointsInfo, OnMoreRewardsInfo, OnLeaderboardClick, OnMoreRewardsInfo, OnClaimRewards);
            // Only this finished flag differs between the cells of the two tabs.
            tasksCellView.IsFinished(finished);
            
            return tasksCellView;
        }

        private void OnCellClick(CellView cell)
        {
            ((TasksCellView) cell).ToggleDetails();
        }

        private void OnMorePointsInfo(CellView cell)
        {
            // Each popup is built for the task whose id sits in the stored cell at this view's
            // index, and is presented over whichever controller is current.
            var item = cellController.AllCells()[cell.Index].ItemId;
            var taskInfoPopup = vcFactory.CreateTaskInfoPopupViewController(taskCache.GetTaskEvent(item));
            taskInfoPopup.PresentOver(Wireframe.CurrentViewController);
        }
        
        private void OnMoreRewardsInfo(CellView cell)
        {
            var item = cellController.AllCells()[cell.Index].ItemId;
            var rewardPopup = vcFactory.CreateRewardsPopupViewController(Wireframe, taskCache.GetTaskEvent(item));
            rewardPopup.PresentOver(Wireframe.CurrentViewController);
        }

        private void OnLeaderboardClick(CellView cell)
        {
            var item = cellController.AllCells()[cell.Index].ItemId;
            var leaderboardPopup = vcFactory.CreateLeaderBoardPopupViewController(Wireframe, taskCache.GetTaskEvent(item));
            leaderboardPopup.PresentOver(Wireframe.CurrentViewController);
        }
        
        private void OnClaimRewards(CellView cell)
        {
            // The indicator shown here is dismissed by the success handler or the error handler,
            // whichever runs.
            Wireframe.PresentRequesting();
            var item = cellController.AllCells()[cell.Index].ItemId;

            var taskEvent = taskCache.GetTaskEvent(item);
            
            // All of the event's rewards still in the stash are claimed together in one request.
            var sourcesToClaim = inventoryCache.GetRewardFromSources(taskEvent.GetAllSources());
            var instanceIdsToClaim = sourcesToClaim.Select(r => r.Id).ToArray();
            
            inventoryClient.ClaimStashRewardsById(instanceIdsToClaim, res => { OnRemoteClaim(res, instanceIdsToClaim); }, OnReceiveRemoteClaimError);
        }
        private void OnReceiveRemoteClaimError(string error)
        {
            Wireframe.DismissRequesting();
            Wireframe.PresentPopup("Error",
                "Error claiming the rewards. Try again later.", "OK", null);
        }
        private void OnRemoteClaim(RewardResponse res, string[] claimedInstanceId)
        {
            // The claimed instances leave the stash before rewards are granted, and a null reward
            // map grants nothing; rebuilding the tab refreshes the claim buttons, and only then is
            // the indicator dismissed.
            inventoryCache.RemoveRewardsFromRewardsStash(claimedInstanceId);
            var rewards = res.Reward.ToRewardMap();
            rewards?.GiveItemsTo(inventoryCache);
            rewards?.GiveCurrenciesTo(playerCache);
            PresentTab(currentTab);
            Wireframe.DismissRequesting();
        }

        /// <summary>
        /// Every cell may be selected, whatever the tag.
        /// </summary>
        public bool CanSelectCell(int tag) => true;

        public void OnCellsUpdated(int tag)
        {
        }

        public override void OnApplicationFocus(bool focus)
        {
        }

        public override void OnApplicationPause(bool pause)
        {
        }

        public override void OnDismiss()
        {
            View.Close -= Close;
            View.TabSelectAction -= PresentTab;
        }
        
        private void OnLoadTasksError(string error)
        {
            Wireframe.DismissRequesting();
            // The popup's OK button runs Close, so the player leaves this screen after a failed
            // load.
            Wireframe.PresentPopup("Error", 
                                   "Error loading tasks\nTry again later.",
                                   "OK", Close);
        }
    }
}
