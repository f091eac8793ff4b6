/*
 * Drives the story screen: it builds the list of story or tutorial series, tracks which series and
 * cup the player is browsing, and fills the view with cup details and rewards. The view raises
 * events that SetupCallbacks wires to the handlers here; pin clicks choose between the simple cup
 * list, the special cup list and quick race, and arrow clicks move the current indices within
 * bounds set by progress. OnPresent calls SetupView, which must run before the arrow handlers,
 * since they read the lists it loads. Starting a cup checks team CC and energy, may exit a running
 * cup first, then calls the cup client and goes into the race.
 */
using Protos;
using System;
using System.Collections.Generic;
using System.Linq;
using BRIBEVEL.Kart.Client.Metagame;
using BRIBEVEL.Kart.Client.Gameplay;
using BRIBEVEL.Kart.Client.UI.Common;
using BRIBEVEL.Kart.Client.UI.Framework;
using UnityEngine;

namespace BRIBEVEL.Kart.Client.UI.GameModes {
    public class StoryViewController : RootViewController<StoryView> {

        private readonly GameModesConfig gmConfig;
        private readonly AssetsConfig assetsConfig;
        private readonly CupCache cupCache;
        private readonly ClientFactory clientFactory;
        private readonly PlayerCache playerCache;
        private readonly KartCache kartCache;
        private readonly TutorialCache tutorialCache;
        private readonly ViewFactory vFactory;
        private readonly ViewControllerFactory vcFactory;

        /// <summary>
        /// One controller per reward grid, created once in the constructor and refilled whenever a
        /// cup is selected.
        /// </summary>
        private readonly CellCollectionController regularRewardsCellController;
        private readonly CellCollectionController flawlessRewardsCellController;

        /// <summary>
        /// selectedSeriesId lets SelectSeries skip a reload of the same series; selectedCupId is
        /// the cup that OnStartCup starts.
        /// </summary>
        private string selectedSeriesId;
        private string selectedCupId;
        
        private List<Series> seriesList;
        private List<Metagame.Cup> simpleCupsOfSeries;
        private List<Metagame.Cup> specialCupsOfSeries;
        /// <summary>
        /// The next indices mark the furthest reachable entry, taken from progress; the current
        /// indices mark what the player is viewing. Arrow handlers keep each current index between
        /// 0 and its next index, so the player can browse back to finished entries but not past the
        /// furthest one.
        /// </summary>
        private int nextSeriesIndex;
        private int currentSeriesIndex;
        private int nextSimpleCupIndex;
        private int currentSimpleCupIndex;
        private int nextSpecialCupIndex;
        private int currentSpecialCupIndex;
        
        /// <summary>
        /// Which pin of the view is active; the cup arrow handlers act only for the two cup pins
        /// and do nothing for QuickRace or None.
        /// </summary>
        enum StoryPinState {
            SimpleCup, SpecialCup, QuickRace, None
        }
        
        private StoryPinState pinSelected = StoryPinState.None;

        public StoryViewController(GameObject viewPrefab, SceneWireframe wireframe, PlayerCache playerCache,
            ViewFactory vFactory, ViewControllerFactory vcFactory, ClientFactory clientFactory,
            AssetsConfig assetsConfig, GameModesConfig gmConfig, CupCache cupCache, KartCache kartCache,
            TutorialCache tutorialCache) : base(viewPrefab, wireframe)
        {
            this.gmConfig = gmConfig;
            this.assetsConfig = assetsConfig;
            this.vFactory = vFactory;
            this.vcFactory = vcFactory;
            this.clientFactory = clientFactory;
            this.playerCache = playerCache;
            this.cupCache = cupCache;
            this.tutorialCache = tutorialCache;
            this.kartCache = kartCache;

            this.regularRewardsCellController = new CellCollectionController(-1, null, this.View.RewardsCellCollection);
            this.flawlessRewardsCellController = new CellCollectionController(-1, null, this.View.FlawlessCellCollection);

            this.selectedSeriesId = string.Empty;
            this.selectedCupId = string.Empty;
        }

        /// <summary>
        /// Rebuilds the whole screen around the series that holds nextCupId. The order matters: the
        /// series list and both series indices are set before SelectSeries, which passes them to
        /// the view, and SelectSeries must fill the cup lists and next cup indices before
        /// AutoSelectPin reads them.
        /// </summary>
        private void SetupView(string nextCupId)
        {
            SetupCallbacks();
            // Until the tutorial is done only the tutorial series are listed, so series arrows and
            // indices range over that list.
            var seriesIds = tutorialCache.IsTutorialDone() ? gmConfig.SeriesConfig.StorySeriesIds : gmConfig.SeriesConfig.TutorialSeriesIds;
            var seriesId = gmConfig.SeriesIdForCup(nextCupId);
            
            seriesList = seriesIds.Select(sId => gmConfig.SeriesConfig.SeriesById(sId)).ToList();
            // FindIndex gives -1 if the series is not in the series list. Both series arrows then
            // stop at once.
            nextSeriesIndex = seriesList.FindIndex(s => s.Id == seriesId);
            currentSeriesIndex = nextSeriesIndex;
            View.ResetCup();
            // Cleared so SelectSeries always reloads the cup lists and next indices.
            selectedSeriesId = string.Empty;
            SelectSeries(seriesId);
            AutoSelectPin();
            
            // The guide hand shows only while the tutorial waits on the race step, which
            // OnStartCup completes.
            if (tutorialCache.CurrentStep == MetagameTutorialStep.Race)
            {
                View.ShowTutorialHand();
            }
        }

        public override void OnPresent()
        {
            // Opens on the series of the first cup the record reports as not yet completed with
            // one star.
            SetupView(cupCache.Record.NextCupIdOrNull(CupStars.One));
        }

        public override void OnDismiss()
        {
        }

        public override void OnApplicationFocus(bool focus)
        {
        }

        public override void OnApplicationPause(bool pause)
        {
        }

        private void SelectSeries(string seriesId)
        {
            // For the same series nothing reloads and the view is not updated, so the current cup
            // indices stay as they are.
            if (selectedSeriesId == seriesId) return;
            selectedSeriesId = seriesId;
            var series = gmConfig.SeriesConfig.SeriesById(seriesId);
            // Each series is read as two seasons: SeasonIds[0] gives the simple cups and
            // SeasonIds[1] the special cups, so a series needs at least two season ids.
            var normalSeason = gmConfig.SeasonConfig.SeasonById(series.SeasonIds[0]);
            var specialSeason = gmConfig.SeasonConfig.SeasonById(series.SeasonIds[1]);

            simpleCupsOfSeries = normalSeason.CupIds.Select(cupId => gmConfig.CupConfig.CupById(cupId)).ToList();
            specialCupsOfSeries = specialSeason.CupIds.Select(cupId => gmConfig.CupConfig.CupById(cupId)).ToList();
            
            ValidateCups();

            // The next cup in each list is the first one not yet completed with one star; those
            // before it are done.
            nextSimpleCupIndex = simpleCupsOfSeries.FindIndex(cup => !cupCache.Record.HasCompletedCup(cup.Id, CupStars.One));
            nextSpecialCupIndex = specialCupsOfSeries.FindIndex(cup => !cupCache.Record.HasCompletedCup(cup.Id, CupStars.One));
            // When every cup is done FindIndex gives -1 and the last cup is used instead. Example:
            // with 4 simple cups and the first two completed the index is 2; with all four
            // completed it is 3.
            nextSimpleCupIndex = nextSimpleCupIndex < 0 ? simpleCupsOfSeries.Count - 1 : nextSimpleCupIndex;
            nextSpecialCupIndex = nextSpecialCupIndex < 0 ? specialCupsOfSeries.Count - 1 : nextSpecialCupIndex;
            
            this.View.SetSeries(series, currentSeriesIndex, nextSeriesIndex);
        }

        private void SelectQuickRace()
        {
            pinSelected = StoryPinState.QuickRace;
            SelectQuickRaceMode();
        }

        private void SelectSimpleCup()
        {
            pinSelected = StoryPinState.SimpleCup;
            // Clicking a cup pin always jumps to the furthest reachable cup of that list, dropping
            // any earlier browsing.
            currentSimpleCupIndex = nextSimpleCupIndex;
            SelectCup(simpleCupsOfSeries[nextSimpleCupIndex], nextSimpleCupIndex, simpleCupsOfSeries.Count, nextSimpleCupIndex);
        }

        private void SelectSpecialCup()
        {
            pinSelected = StoryPinState.SpecialCup;
            currentSpecialCupIndex = nextSpecialCupIndex;
            SelectCup(specialCupsOfSeries[nextSpecialCupIndex], nextSpecialCupIndex, specialCupsOfSeries.Count, nextSpecialCupIndex);
        }

        private void SelectCup(Metagame.Cup cup, int index, int total, int mostAchieved)
        {
            selectedCupId = cup.Id;
            // The equipped kart's CC is shown beside the cup's recommended and minimum team CC;
            // the cup's first track supplies the name, lap count and thumbnail.
            var kart = kartCache.GetKart(kartCache.EquippedKartId);
            var kartCC = kart.CC;
            var trackData = assetsConfig.Tracks.GetById(cup.TrackId(0));
            View.SetCup(cup, index, total, mostAchieved, trackData.Name, cup.TrackLaps(0), trackData.Thumbnail, cup.CCRecommended, cup.CupRequirements.MinimumTeamCC, kartCC, cup.EnergyCostPerRace);
            View.SetCupCompletion(cupCache.Record.GetCupStars(selectedCupId));
            
            var cells = new List<Cell>();
            // Rewards are ordered by SortByRelevanceNew, and each cell holds only the item id; the
            // amount is looked up when the cell view is built.
            foreach (var regularReward in cup.RegularRewards.SortByRelevanceNew())
            {
                cells.Add(new Cell()
                {
                    ItemId = regularReward.Key
                });
            }
            
            // The factory closes over this cup, so cell views read their amounts from the cup
            // selected when Reset was called, and each cell gets a tooltip.
            regularRewardsCellController.Reset(cells.ToArray(), (CellContext ctx) =>
            {
                var cellView = vFactory.CreateMetagameItemCellViewWithValue(View.RewardsGridContent, ctx.ItemId, cup.RegularRewards[ctx.ItemId]);
                CellView.EnableTooltip(cellView, ctx, regularRewardsCellController, Wireframe);
                return cellView;
            }, CellTransition.Scale);
            
            // The regular grid shows only when the cup has rewards; the flawless grid stays hidden
            // for every cup here.
            View.SetRegularRewardsVisible(cells.Count > 0);
            View.SetFlawlessRewardsVisible(false);
        }

        private void SelectQuickRaceMode()
        {
            View.SetQuickRace(1);
        }

        
        private void OnStartCup()
        {
            // Starting a cup during the race tutorial step completes that step before the cup
            // starts.
            if(tutorialCache.CurrentStep == MetagameTutorialStep.Race)
            {
                tutorialCache.CompleteStep(MetagameTutorialStep.Race, false, null);
            }
            // Only the equipped kart is sent as the team, so team CC in StartNewCup is that one
            // kart's CC.
            StartNewCup(selectedCupId, new[] {kartCache.EquippedKartId});
        }

        private void OnQuickRace()
        {
            var kart = kartCache.GetKart(kartCache.EquippedKartId);
            var kartCC = kart.CC;
            var kartId = kart.Id;
            // Ordering by fresh random GUIDs and taking the first picks a random unlocked track;
            // with none unlocked FirstOrDefault gives null.
            var trackId = cupCache.GetRaceTracksUnlocked().OrderBy(x => Guid.NewGuid()).FirstOrDefault();
            // Quick race needs at least one energy; otherwise the energy popup opens and nothing
            // is requested.
            if (1 > playerCache.Energy)
            {
                vcFactory.OpenEnergyPopup(Wireframe);
                return;
            }
            // The requesting overlay stays up until one of the two callbacks below dismisses it.
            Wireframe.PresentRequesting(null);
            // The success callback receives the bot racers, creates the race with the equipped
            // kart and random track, and registers its load progress; the view controller it
            // yields is presented as gameplay.
            clientFactory.CreateRaceClientCup().StartQuickRace(kartCC, botRacers =>
            {
                Wireframe.DismissRequesting();
                var raceFactory = vcFactory.CreateRaceFactory();
                var progress = raceFactory.CreateQuickRace(playerCache.Id, trackId, kartId, kartCC, ctx => ctx.Index, botRacers, Wireframe, 
                    vc =>
                    {
                        Wireframe.PresentGameplay(vc);
                    }
                );
                Wireframe.AddLoadProgress(progress);
            }, () =>
            {
                Wireframe.DismissRequesting();
                Wireframe.GarageController.ShowFeedbackMessage("Not enough energy");
            });
        }

        private void OnNextCup()
        {
            // Moves forward within the active list, at most up to its next index, and redraws the
            // cup; the QuickRace and None pins match no case and change nothing.
            switch (pinSelected)
            {
                case StoryPinState.SimpleCup:
                    // Example: with next index 2, current index 2 returns at once, while current
                    // index 1 moves to 2.
                    if (currentSimpleCupIndex >= nextSimpleCupIndex) return;
                    currentSimpleCupIndex++;
                    SelectCup(simpleCupsOfSeries[currentSimpleCupIndex], currentSimpleCupIndex, simpleCupsOfSeries.Count, nextSimpleCupIndex);
                    break;
                case StoryPinState.SpecialCup:
                    if (currentSpecialCupIndex >= nextSpecialCupIndex) return;
                    currentSpecialCupIndex++;
                    SelectCup(specialCupsOfSeries[currentSpecialCupIndex], currentSpecialCupIndex, specialCupsOfSeries.Count, nextSpecialCupIndex);
                    break;
            }
        }

        private void OnPreviousCup()
        {
            switch (pinSelected)
            {
                case StoryPinState.SimpleCup:
                    // Index 0 is the first cup of the list, so going back stops there.
                    if (currentSimpleCupIndex <= 0) return;
                    currentSimpleCupIndex--;
                    SelectCup(simpleCupsOfSeries[currentSimpleCupIndex], currentSimpleCupIndex, simpleCupsOfSeries.Count, nextSimpleCupIndex);
                    break;
                case StoryPinState.SpecialCup:
                    if (currentSpecialCupIndex <= 0) return;
                    currentSpecialCupIndex--;
                    SelectCup(specialCupsOfSeries[currentSpecialCupIndex], currentSpecialCupIndex, specialCupsOfSeries.Count, nextSpecialCupIndex);
                    break;
            }
        }

        private void OnNextSeries()
        {
            // Forward series moves are capped at nextSeriesIndex, the series SetupView opened on;
            // each move reloads the cup lists and picks a pin again.
            if (currentSeriesIndex >= nextSeriesIndex) return;
            currentSeriesIndex++;
            SelectSeries(seriesList[currentSeriesIndex].Id);
            AutoSelectPin();
        }

        private void OnPreviousSeries()
        {
            if (currentSeriesIndex <= 0) return;
            currentSeriesIndex--;
            SelectSeries(seriesList[currentSeriesIndex].Id);
            AutoSelectPin();
        }

        private void AutoSelectPin()
        {
            // Uses the best team CC over as many karts as the player's level allows, not the
            // equipped kart, to judge whether the special cup is within reach.
            var kartCC = kartCache.GetBestTeamCC(gmConfig.GetMaxKarts(playerCache.Level));
            // && binds tighter than ||, so the special pin is chosen when the last simple cup is
            // completed, or when the next special cup is not completed and its minimum team CC is
            // within the best team CC. Example: 3 of 5 simple cups done, special cup open with
            // minimum 300 and best CC 350 gives the special pin; best CC 250 gives the simple pin.
            if (nextSimpleCupIndex == simpleCupsOfSeries.Count - 1 && cupCache.Record.HasCompletedCup(simpleCupsOfSeries[nextSimpleCupIndex].Id, CupStars.One)
                || !cupCache.Record.HasCompletedCup(specialCupsOfSeries[nextSpecialCupIndex].Id, CupStars.One) &&
                specialCupsOfSeries[nextSpecialCupIndex].CupRequirements.MinimumTeamCC <= kartCC)
            {
                View.OnSpecialCupClick();
            }
            else
            {
                View.OnSimpleCupClick();
            }
        }
        
        private void OnSeriesClicked(string seriesId, bool locked)
        {
            // A locked series only shows a message; nothing is reloaded.
            if (locked)
            {
                Wireframe.GarageController.ShowFeedbackMessage("Finish previous series to unlock this one!");
               return; 
            }

            // Clicking another series rebuilds the screen from its first cup, so nextSeriesIndex
            // becomes the series holding that cup and forward series navigation stops there.
            if (selectedSeriesId == seriesId) return;
            SetupView(this.gmConfig.CupIdsForSeries(seriesId)[0]);
        }

        private void StartNewCup(string cupId, IList<string> kartIds)
        {
            // Team CC is the sum of CC over the given karts; the minimum and recommended values
            // come from the cup's config.
            var teamCC = kartCache.GetKarts(kartIds.ToArray()).Sum(k => k.CC);
            var minimumCC = cupCache.GetCupConfig(cupId).CupRequirements.MinimumTeamCC;
            var recommendedCC = cupCache.GetCupConfig(cupId).CCRecommended;

            // start is deferred so it can run at once or be handed to the challenging popup as its
            // confirm action.
            Action start =
            () =>
            {
                // Energy is checked against one race's cost before anything is requested.
                if (playerCache.Energy <
                    gmConfig.CupConfig.CupById(cupId).EnergyCostPerRace)
                {
                    vcFactory.OpenEnergyPopup(Wireframe);
                    return;
                }

                this.Wireframe.PresentRequesting(null);

                // When a story cup is already running it is exited first; the new cup starts only
                // from the exit's success callback, and a failure dismisses the overlay and
                // reports it.
                if (cupCache.IsSPStatusOngoing)
                {
                    clientFactory.CupClient.ExitCup(cupCache.CurrentSpCupId, cup =>
                    {
                        ContinueStart();
                    }, () =>
                    {
                        Wireframe.DismissRequesting();
                        Wireframe.GarageController.ShowFeedbackMessage($"Failed to start cup.");
                    });
                }
                else
                {
                    ContinueStart();
                }
                
                // A local function can be called above its declaration; it sends the kart ids and
                // team CC and handles both outcomes.
                void ContinueStart()
                {
                    clientFactory.CupClient.StartStoryCup(cupId, kartIds, teamCC, () =>
                    {
                        this.Wireframe.DismissRequesting();
                        
                        // With energy for a race, a current cup controller is built with its view
                        // hidden, set up, asked to start the race and then has its view destroyed;
                        // otherwise the story screen is presented again.
                        if (playerCache.Energy >= cupCache.CurrentCup.Config.EnergyCostPerRace)
                        {
                            var currentCupViewController = vcFactory.CreateCurrentCupViewController(Wireframe);
                            currentCupViewController.View.gameObject.SetActive(false);
                            currentCupViewController.Setup();
                            currentCupViewController.TryStartRace(false);
                            currentCupViewController.DestroyView();
                        }
                        else
                        {
                            this.Wireframe.PresentStory(null);
                        }
                    }, () => {
                        
                        Wireframe.DismissRequesting();
                        Wireframe.GarageController.ShowFeedbackMessage("Not enough team CC for current cup");
                    });
                }
            };
            
            // Below the minimum the popup only shows the shortfall and gets no start action, so
            // the cup cannot start; between minimum and recommended it warns and passes start for
            // the player to confirm; at or above recommended the cup starts at once. Example: with
            // minimum 200 and recommended 300, team CC 150 blocks, 250 asks and 300 starts.
            if (teamCC < minimumCC)
            {
                var popup = vcFactory.CreateChallengingRacePopupViewController(Wireframe);
                popup.SetupRequired(teamCC, minimumCC);
                popup.PresentOver(Wireframe.CurrentViewController);
            }
            else if (teamCC < recommendedCC)
            {
                var popup = vcFactory.CreateChallengingRacePopupViewController(Wireframe);
                popup.SetupChallenging(teamCC, recommendedCC, start);
                popup.PresentOver(Wireframe.CurrentViewController);
            }
            else
            {
                start();
            }
        }
        
        private void ValidateCups()
        {
            foreach (var simpleCup in this.simpleCupsOfSeries)
            {
                var mcc = simpleCup.CupRequirements.MinimumTeamCC;
            }
            
            foreach (var specialCup in this.specialCupsOfSeries)
            {
                var mcc = specialCup.CupRequirements.MinimumTeamCC;
            }
        }

        private void SetupCallbacks()
        {
            // Each handler is removed before it is added, so the repeated calls from every
            // SetupView do not stack duplicate subscriptions.
            this.View.OnQuickRaceCallback -= SelectQuickRace;
            this.View.OnQuickRaceCallback += SelectQuickRace;
            
            this.View.OnSimpleCupCallback -= SelectSimpleCup;
            this.View.OnSimpleCupCallback += SelectSimpleCup;
            
            this.View.OnSpecialCupCallback -= SelectSpecialCup;
            this.View.OnSpecialCupCallback += SelectSpecialCup;

            this.View.StartCupAction -= OnStartCup;
            this.View.StartCupAction += OnStartCup;
            
            this.View.QuickRaceAction -= OnQuickRace;
            this.View.QuickRaceAction += OnQuickRace;
            
            this.View.OnNextCupAction -= OnNextCup;
            this.View.OnNextCupAction += OnNextCup;
            
            this.View.OnPreviousCupAction -= OnPreviousCup;
            this.View.OnPreviousCupAction += OnPreviousCup;
            
            this.View.OnNextSeriesAction -= OnNextSeries;
            this.View.OnNextSeriesAction += OnNextSeries;
            
            this.View.OnPreviousSeriesAction -= OnPreviousSeries;
            this.View.OnPreviousSeriesAction += OnPreviousSeries;
        }
    }

}
