/*
 * Controller for a task leaderboard popup. On present it uses the ranking already on the task
 * event if loaded, and otherwise requests it behind a loading overlay. Either way UpdateData reads
 * taskEvent.Rank, rebuilds the id-to-member map and the cell list, fills the player's row and
 * resets the grid. Cell views are then looked up in that map by id. A failed request closes the
 * popup and shows an error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Protos;
using BRIBEVEL.Kart.Client.Metagame;
using BRIBEVEL.Kart.Client.UI.Common;
using BRIBEVEL.Kart.Client.UI.Framework;
using UnityEngine;

namespace BRIBEVEL.Kart.Client.UI.Tasks.Source.Leaderboard
{
    public class LeaderboardViewController : CloseableViewController<LeaderboardPopupView>, ICellCollectionDelegate
    {
        private readonly ViewFactory vFactory;
		private readonly TaskCache taskCache;
        private readonly CellCollectionController cellController;
        private readonly List<Cell> cells;
        private readonly TaskEvent taskEvent;
        private readonly RankingClient rankingClient;
        private readonly SceneWireframe wireframe;
        private Dictionary<string, TaskRankingMember> rankingMembers;

        public LeaderboardViewController(GameObject viewPrefab, ViewFactory vFactory,
            TaskEvent taskEvent, RankingClient rankingClient, SceneWireframe wireframe) : base(viewPrefab)
        {
            this.vFactory = vFactory;
            this.taskEvent = taskEvent;
            this.rankingClient = rankingClient;
            this.wireframe = wireframe;
            cells = new List<Cell>();
            // Built in the constructor before SetupView, so the grid exists before any data
            // arrives.
            cellController = new CellCollectionController(-1, this, View.CellCollection);
            SetupView();
        }

        private void SetupView()
        {
            // Subscribes once per controller, so the view's close button closes this popup.
            View.Close += Close;
            View.SetTaskName(taskEvent.Type);
        }

        public override void OnPresent()
        {
            if (taskEvent.Rank.RankIsLoaded)
            {
	            UpdateData();
	            return;
            }
            LoadRanking();
        }

        private void LoadRanking()
        {
            wireframe.PresentRequesting();
            rankingClient.GetTaskRanking(taskEvent, response =>
            {
                // The success callback ignores response and rebuilds from taskEvent.Rank.
                wireframe.DismissRequesting();
				UpdateData();
            },
            () =>
            {
                wireframe.DismissRequesting();
                // Closes first, then presents the error popup.
                Close();
                wireframe.PresentPopup("Error", "Could not load ranking", "OK", null);
            });
        }

        private void UpdateData()
        {
	        rankingMembers = new Dictionary<string, TaskRankingMember>();
	        cells.Clear();
	        foreach (var rankingMember in taskEvent.Rank.TaskRanking.Ranking)
	        {
		        // Ranking member ids must be unique, since Dictionary.Add throws on a repeated
		        // key.
		        rankingMembers.Add(rankingMember.ID, rankingMember);
		        cells.Add(new Cell{
			        ItemId = rankingMember.ID,
		        });
	        }
	        View.SetPlayerRankingInfo(taskEvent.Rank.TaskRanking.Player.Rank, taskEvent.Rank.TaskRanking.Player.Name);
	        HandleViews();
        }

        public override void OnDismiss()
        {
        }

        private void HandleViews()
        {
            cellController.Reset(cells.ToArray(), CreateCellView, CellTransition.Scale);
        }

        private CellView CreateCellView(CellContext cellContext)
        {
            // Each cell's ItemId is a ranking member id added in UpdateData, so the lookup finds
            // it.
            var rankingMember = rankingMembers[cellContext.ItemId];
            return vFactory.CreateLeaderboardCellView(View.CellCollectionContent, rankingMember.Rank.ToString(), rankingMember.Name);
        }

        public bool CanSelectCell(int tag)
        {
            // Unlike the consumable store, cells here report as selectable.
            return true;
        }

        public void OnCellsUpdated(int tag)
        {
        }
    }
}
