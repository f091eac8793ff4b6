/*
 * Lists each event series as a cell of cups, shows the chosen cup's details and rewards, and
 * starts a cup for it. Each OnPresent rebuilds the list through SetupView, which opens the first
 * series cell and selects its first cup. SelectCup stores the id in selectedCupId and refills the
 * two reward grids. OnStartCup is raised by the view and reads that id. When a single-player cup
 * is already running it asks first through a popup, then opens party selection. The karts picked
 * there go to StartNewCup, which checks team CC locally before asking the cup client to start the
 * cup, then shows the current cup or a message.
 */
using System.Collections.Generic;
using System.Linq;
using BRIBEVEL.Kart.Client.Metagame;
using BRIBEVEL.Kart.Client.UI.Common;
using BRIBEVEL.Kart.Client.UI.Framework;
using BRIBEVEL.Kart.Utils;
using UnityEngine;

namespace BRIBEVEL.Kart.Client.UI.GameModes
{
    public class EventsViewController : RootViewController<EventsView>
    {
        private readonly GameModesConfig gmConfig;
        private readonly CupCache cupCache;
        private readonly ClientFactory clientFactory;
        private readonly PlayerCache playerCache;
        private readonly KartCache kartCache;
        private readonly ViewFactory vFactory;
        private readonly ViewControllerFactory vcFactory;

        private CellCollectionController regularRewardsCellController;
        private CellCollectionController flawlessRewardsCellController;

        /// <summary>
        /// Id of the cup being shown. Empty means nothing is chosen, which OnStartCup rejects.
        /// SelectCup compares new ids against it so it can skip reselecting the same cup.
        /// </summary>
        private string selectedCupId;

        public EventsViewController(GameObject viewPrefab, SceneWireframe wireframe, ViewFactory vFactory,
            ViewControllerFactory vcFactory, ClientFactory clientFactory,
            GameModesConfig gmConfig,
            CupCache cupCache, PlayerCache playerCache, KartCache kartCache) : base(viewPrefab, wireframe)
        {
            this.gmConfig = gmConfig;
            this.vFactory = vFactory;
            this.vcFactory = vcFactory;
            this.clientFactory = clientFactory;
            this.cupCache = cupCache;
            this.playerCache = playerCache;
            this.kartCache = kartCache;

            selectedCupId = string.Empty;
        }

        #region View Setup

        private void SetupView()
        {
            // New reward grid controllers are made on every setup and bound to the view's two cell
            // collections; SelectCup fills them.
            regularRewardsCellController = new CellCollectionController(-1, null, View.RewardsCellCollection);
            flawlessRewardsCellController = new CellCollectionController(-1, null, View.FlawlessCellCollection);

            View.ClearEvents();

            // Holds the first cell created, because it is only set while still null. After the
            // loop that cell is opened and its first cup selected.
            StorySeasonCellView oldestSeasonCell = null;
            foreach (var eventSerieId in gmConfig.SeriesConfig.EventSeriesIds)
            {
                // Each series gets its own cell holding only that series' cup ids. SelectCup is
                // passed as the callback for cup clicks.
                var cupIds = gmConfig.CupIdsForSeriesIds(new[] {eventSerieId});
                var storyCell = vFactory.CreateEventsCell(Localization.Get(eventSerieId), cupIds, SelectCup);
                View.AddEventsCell(storyCell);
                if (oldestSeasonCell == null)
                {
                    oldestSeasonCell = storyCell;
                }
            }

            View.ResetCup();
            // The reset matters because SelectCup ignores an id equal to the current one. Without
            // it, the first cup would not be shown again after a second present.
            selectedCupId = string.Empty;
            // Removed before subscribing on every OnPresent, so presenting the same view twice
            // still starts the cup once per click.
            View.StartCupAction -= OnStartCup;
            View.StartCupAction += OnStartCup;

            if (oldestSeasonCell != null)
            {
                oldestSeasonCell.Toggle();
                // First() throws if the series cell has no cup views. If the first view is of
                // another type, nothing gets selected.
                if (oldestSeasonCell.GetCupViews().First() is StoryCupCellView firstCell)
                {
                    SelectCup(firstCell.Id);
                }
            }
        }

        public override void OnPresent()
        {
            SetupView();
        }

        #endregion

        #region GameMode Setup

        public override void OnDismiss()
        {
        }

        public override void OnApplicationFocus(bool focus)
        {
        }

        public override void OnApplicationPause(bool pause)
        {
        }

        #endregion

        private void SelectCup(string cupId)
        {
            // Null ids and clicks on the cup that is already selected return early, so the grids
            // are not rebuilt.
            if (cupId == null || selectedCupId == cupId)
            {
                return;
            }

            selectedCupId = cupId;
            var cup = gmConfig.CupConfig.CupById(cupId);

            View.SetCup(cup);
            // Completion stars are only shown once at least one star is recorded for this cup.
            if (cupCache.Record.HasCompletedCup(cupId, CupStars.One))
            {
                View.SetCupCompletion(cupCache.Record.GetCupStars(cupId));
            }

            if (cup == null)
            {
                return;
            }

            // Each reward key becomes one cell, and the view factory later looks up the amount by
            // that key. For example, two regular reward entries give two cells and a visible
            // section, while none hides the section.
            var cells = new List<Cell>();
            foreach (var keyReward in cup.RegularRewards)
            {
                cells.Add(new Cell{ItemId = keyReward.Key});
            }

            regularRewardsCellController.Reset(cells.ToArray(),
                ctx => vFactory.CreateMetagameItemCellViewWithValue(View.RewardsGridContent, ctx.ItemId,
                    cup.RegularRewards[ctx.ItemId]), CellTransition.Scale);

            View.SetRegularRewardsVisible(cells.Count > 0);

            // Setup FlawlessRewards
            var flawlessCells = new List<Cell>();
            foreach (var keyReward in cup.FlawlessRewards)
            {
                flawlessCells.Add(new Cell{ItemId = keyReward.Key});
            }

            flawlessRewardsCellController.Reset(flawlessCells.ToArray(),
                ctx => vFactory.CreateMetagameItemCellViewWithValue(View.FlawlessGridContent, ctx.ItemId,
                    cup.FlawlessRewards[ctx.ItemId]), CellTransition.Scale);

            View.SetFlawlessRewardsVisible(flawlessCells.Count > 0);
        }

        private void OnStartCup()
        {
            // A whitespace-only id counts as no selection, which matches the empty reset done in
            // SetupView.
            if (string.IsNullOrWhiteSpace(selectedCupId))
            {
                View.FeedbackOverlay.ShowMessage("Select a cup!");
                return;
            }

            // With a single-player cup already running, the popup is shown and party selection
            // only follows through the popup's callback.
            if (cupCache.IsSPStatusOngoing)
            {
                vcFactory.CreateAlreadyInCupPopup(GoToPartySelection).PresentOver(this);
            }
            else
            {
                GoToPartySelection();
            }
        }

        private void GoToPartySelection()
        {
            // The kart cap depends on the player's level. The callback reads selectedCupId when
            // the selection finishes, not when party selection opens.
            Wireframe.PresentPartySelection(selectedCupId, kartCache.KartIds, selectedKartIds =>
            {
                StartNewCup(selectedCupId, selectedKartIds);
            }, gmConfig.GetMaxKarts(playerCache.Level));
        }

        private void StartNewCup(string cupId, List<string> kartIds)
        {
            // Team CC is the sum of the chosen karts' CC. For example, karts of 100 and 150 give
            // 250, which must reach the cup's MinimumTeamCC.
            var sum = kartCache.GetKarts(kartIds.ToArray()).Sum(k => k.CC);
            var minRequirement = cupCache.GetCupConfig(cupId).CupRequirements.MinimumTeamCC;

            // Client side check
            if (sum < minRequirement)
            {
                Wireframe.GarageController.ShowFeedbackMessage("Not enough team CC for current cup");
                return;
            }

            // The requesting overlay stays up until one of the two server callbacks dismisses it.
            // The failure path shows the same message as the local check.
            Wireframe.PresentRequesting(null);
            clientFactory.CupClient.StartStoryCup(cupId, kartIds, sum,
                () =>
                {
                    Wireframe.DismissRequesting();
                    Wireframe.PresentCurrentSPCup(null);
                },
                () =>
                {
                    Wireframe.DismissRequesting();
                    Wireframe.GarageController.ShowFeedbackMessage("Not enough team CC for current cup");
                });
        }
    }
}
