/*
 * Runs the screen for an ongoing single-player cup. On present it enters the cup, builds a party
 * list with one entry per cup kart and endurance capped at each kart's maximum, and picks a
 * current kart kept at index 0 by swaps. It then wires the view's button events, fills the reward
 * cells and the kart attributes, and may start the first race on its own. While presented, cup
 * cache updates refresh party endurance and cup info; OnPresent subscribes and OnDismiss
 * unsubscribes. Starting a race checks kart, energy, rebuild state and optionally low endurance
 * before handing a story race load to the wireframe.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BRIBEVEL.Kart.Client.Gameplay;
using BRIBEVEL.Kart.Client.Metagame;
using BRIBEVEL.Kart.Client.UI.Common;
using BRIBEVEL.Kart.Utils;
using Protos;
using BRIBEVEL.Kart.Client.UI.Framework;
using UnityEngine;
using BRIBEVEL.Kart.Client.UI.Inventory;
using BRIBEVEL.Kart.App.Loader;
using BRIBEVEL.Kart.Client.UI.Gameplay;
using BRIBEVEL.Kart.Client.UI.GenericPopup;

namespace BRIBEVEL.Kart.Client.UI.GameModes
{
    public class CurrentCupViewController : RootViewController<CurrentCupView>
    {
        readonly AssetsConfig assetsConfig;
        readonly UpgradeConfig upgradeConfig;
        readonly CupCache cupCache;
        readonly ClientFactory clientFactory;
        readonly PlayerCache playerCache;
        readonly KartCache kartCache;
        readonly InventoryCache inventoryCache;
        readonly RaceFactory raceFactory;
        readonly ViewFactory vFactory;
        readonly ViewControllerFactory vcFactory;
        readonly Func<GenericPopupViewController> createGenericPopup;
        /// <summary>
        /// Filled by Setup with one entry per cup kart; the current kart sits at index 0 after
        /// Setup and after each cell selection.
        /// </summary>
        readonly List<PartyKart> partyKarts = new List<PartyKart>();
        /// <summary>
        /// Holds the reward cells shown in the track info view; UpdateCells resets it with new
        /// contents on each present.
        /// </summary>
        readonly CellCollectionController cellController;
        /// <summary>
        /// Empty until Setup picks a kart; every lookup by this id assumes Setup has run.
        /// </summary>
        string currentKartId;

        public CurrentCupViewController(
            GameObject viewPrefab,
            SceneWireframe wireframe,
            PlayerCache playerCache,
            ViewFactory vFactory,
            ViewControllerFactory vcFactory,
            RaceFactory raceFactory,
            ClientFactory clientFactory,
            AssetsConfig assetsConfig,
            UpgradeConfig upgradeConfig,
            CupCache cupCache,
            KartCache kartCache,
            InventoryCache inventoryCache,
            Func<GenericPopupViewController> createGenericPopup) : base(viewPrefab, wireframe, null)
        {
            this.assetsConfig = assetsConfig;
            this.upgradeConfig = upgradeConfig;
            this.vFactory = vFactory;
            this.vcFactory = vcFactory;
            this.raceFactory = raceFactory;
            this.clientFactory = clientFactory;
            this.playerCache = playerCache;
            this.cupCache = cupCache;
            this.kartCache = kartCache;
            this.inventoryCache = inventoryCache;
            this.createGenericPopup = createGenericPopup;

            this.currentKartId = string.Empty;
            // Created once here, so each present refills the same controller instead of making a
            // new one.
            this.cellController = new CellCollectionController(-1, null, View.CupTrackInfoView.CellCollection);
        }

        public void Setup()
        {
            // Runs before every CurrentCup read below.
            cupCache.EnterCup(cupCache.SinglePlayerCup.CupId);
            // Cleared so a repeated present does not append the cup's karts a second time.
            partyKarts.Clear();
            foreach (Metagame.Kart k in kartCache.GetKarts(kartCache.SortByBest(cupCache.CurrentCup.KartIds)))
            {
                partyKarts.Add(new PartyKart
                {
                    Id = k.Id,
                    KartView = null,
                    Endurance = Mathf.Min(cupCache.CurrentCup.GetKartStatus(k.Id).Endurance, k.PhysicsAttributes.Endurance),
                    MaxEndurance = k.PhysicsAttributes.Endurance,
                    CC = upgradeConfig.CC(k.Quality),
                    Tier = k.Quality.Tier,
                    Icon = k.AssetData.Icon
                });
            }

            // most overpowered party kart first
            partyKarts.Sort((k1, k2) => k2.CurrentCC - k1.CurrentCC);

            // Prefers the first kart with endurance above zero, else the first kart. With
            // endurances [0, 40, 70] the second kart is chosen. First() throws if the party is
            // empty.
            currentKartId = partyKarts.FirstOrDefault(k => k.Endurance > 0)?.Id ?? partyKarts.First().Id;

            // make current kart the main kart
            SwapMainKart(currentKartId, partyKarts.First().Id);

            // Shows the chosen kart in the garage scene behind this screen.
            Wireframe.GarageController.SetKart(currentKartId);
        }

        void SetupView()
        {
            View.Setup(partyKarts.Count);
            View.SetupPartyCells(partyKarts);

            var track = assetsConfig.Tracks.GetById(cupCache.SinglePlayerCup.TrackId);
            View.CupTrackInfoView.SetTrack(track.Name, track.Thumbnail);

            // Handlers are removed before they are added, so SetupView running on every present
            // never registers a handler twice. Removing a handler that is not attached does
            // nothing.
            View.RaceButtonAction -= RaceButtonCallback;
            View.ExitButtonAction -= ExitButtonCallback;
            View.FixButtonAction -= FixButtonCallback;
            View.KartCellSelectAction -= KartCellCallback;
            View.ShowItemsAction -= ShowItemsPopupCallback;
            View.RaceButtonAction += RaceButtonCallback;
            View.ExitButtonAction += ExitButtonCallback;
            View.FixButtonAction += FixButtonCallback;
            View.KartCellSelectAction += KartCellCallback;
            View.ShowItemsAction += ShowItemsPopupCallback;

            UpdateCells();
            cellController.PerformAnimation(CellTransition.Scale);

            // The attribute panel is filled later through AsyncUtils rather than within this call.
            AsyncUtils.DelayAction(SetupKartAttributesView, 32);
        }

        public override void OnPresent()
        {
            // Setup must run first because SetupView, CupCacheUpdated and AutoStartRace all read
            // partyKarts and currentKartId.
            Setup();
            SetupView();
            cupCache.CacheUpdated += CupCacheUpdated;
            // Called once directly so the view shows the cache state at once, not only after the
            // next update event.
            CupCacheUpdated();

            Wireframe.GarageController.SetCameraRotationEnabled(false);
            AutoStartRace();
        }

        public override void OnDismiss()
        {
            // Matches the subscription in OnPresent so a dismissed screen stops reacting to cache
            // changes.
            cupCache.CacheUpdated -= CupCacheUpdated;
            Wireframe.GarageController.SetCameraRotationEnabled(true);
        }

        public override void OnApplicationFocus(bool focus)
        {
        }

        public override void OnApplicationPause(bool pause)
        {
        }

        void UpdateCells()
        {
            // Rewards are keyed by item id. The cells follow SortByRelevanceNew order, and each
            // cell looks up its own amount by that key.
            var rewards = cupCache.SinglePlayerCup.Config.TrackFirstPlaceRewards;
            List<Cell> cells = new List<Cell>();
            foreach (var item in rewards.SortByRelevanceNew())
            {
                cells.Add(new Cell { ItemId = item.Key });
            }
            // Each cell gets its view from this factory, built with its reward amount and given a
            // tooltip.
            cellController.Reset(cells.ToArray(), ctx =>
            {
                var cell = vFactory.CreateMetagameItemCellViewWithValue(View.CupTrackInfoView.GridContent, ctx.ItemId, rewards[ctx.ItemId]);
                CellView.EnableTooltip(cell, ctx, cellController, Wireframe);
                return cell;
            }, CellTransition.Scale);

        }

        void AutoStartRace()
        {
            // Starts on its own only on the first track (index 0). From the second track on, the
            // player must press race. The low-endurance prompt is skipped here.
            if (cupCache.CurrentCup.TrackIndex > 0)
            {
                return;
            }
            TryStartRace(false);
        }


        void CupCacheUpdated()
        {
            // Leaves the old endurance values in place unless the single-player cup status is
            // ongoing.
            void UpdatePartyKartsEndurance()
            {
                if (!cupCache.IsSPStatusOngoing)
                {
                    return;
                }

                var karts = kartCache.GetKarts(cupCache.CurrentCup.KartIds);

                foreach (var partyKart in partyKarts)
                {
                    var kart = karts.Find(kv => kv.Id == partyKart.Id);
                    // Uses the same cap as Setup. Example: status 120 and kart maximum 100 gives
                    // 100.
                    partyKart.Endurance = Mathf.Min(cupCache.CurrentCup.GetKartStatus(kart.Id).Endurance, kart.PhysicsAttributes.Endurance);
                }
            }

            UpdatePartyKartsEndurance();

            View.SetupPartyCells(partyKarts);
            // TrackIndex is zero-based, so index 0 shows as track 1 of NumberOfTracks.
            View.CupTrackInfoView.SetCup(Localization.Get(cupCache.CurrentCup.CupId), cupCache.CurrentCup.TrackIndex + 1, cupCache.CurrentCup.Config.NumberOfTracks, cupCache.CurrentCup.Config.CCRecommended);
            // Passes whether the current kart's endurance is about zero, so the view can mark that
            // cell.
            View.OnKartCell(currentKartId, Mathf.Approximately(partyKarts.Find(pk => pk.Id == currentKartId).Endurance, 0f));
        }

        void ShowItemsPopupCallback()
        {
            // Starts from these five consumable types and narrows them by the party's state.
            var itemTypes = new List<string> { "endurance", "teamEndurance", "rebuild", "teamRebuild", "energyRefill" };

            var currentKart = partyKarts.SingleOrDefault(p => p.Id == currentKartId);
            // Single-kart endurance is offered only when the current kart is below its maximum.
            // With no current kart the type stays in the list.
            if (currentKart != null && currentKart.Endurance >= currentKart.MaxEndurance)
            {
                itemTypes.Remove("endurance");
            }

            // Team endurance is dropped only when every party kart is full.
            if (partyKarts.All(pk => pk.Endurance >= pk.MaxEndurance))
            {
                itemTypes.Remove("teamEndurance");
            }

            List<ConsumableItem> items = new List<ConsumableItem>();
            foreach (var item in inventoryCache.ConsumableItems)
            {
                // Skips inventory values that are not ConsumableItem.
                if (item.Value is not ConsumableItem cItem)
                {
                    continue;
                }
                if (!itemTypes.Contains(cItem.Type))
                {
                    continue;
                }
                items.Add(cItem);
            }

            var vc = vcFactory.CreateConsumeItemPopupViewController(items);
            vc.SetupForCupItem(currentKartId, cupCache.CurrentCup.CupId);
            vc.PresentOver(this);
        }

        void FixButtonCallback()
        {
            var currentKart = partyKarts.SingleOrDefault(p => p.Id == currentKartId);

            if (currentKart == null)
            {
                Wireframe.PresentMainMenu(null, Localization.Get("no_kart_selected"));
                return;
            }

            // Does nothing unless the current kart is decommissioned in this cup.
            if (cupCache.CurrentCup.IsKartDecommissioned(currentKart.Id))
            {
                vcFactory.OpenRebuildPopup(Wireframe, currentKartId, cupCache.CurrentCup.CupId);
            }
        }

        void RaceButtonCallback()
        {
            TryStartRace(true);
        }

        /// <summary>
        /// Checks run in this order: a kart is selected, there is enough energy, the kart is not
        /// decommissioned, then optionally low endurance. Each failure opens its own screen and
        /// stops.
        /// </summary>
        public void TryStartRace(bool checkLowEndurance)
        {
            // pre requisites: no currently decomissed kart, enough energy
            List<GameplayPlayerProfile> Racers(string kartId, IList<GameplayPlayerProfile> botProfiles)
            {
                // Copies the bot list and appends the player's profile last, so
                // CurrentCup.BotRacers is not changed.
                var list = botProfiles.ToList();
                list.Add(clientFactory.CreatePlayerProfile(kartId));
                return list;
            }

            var currentKart = partyKarts.SingleOrDefault(p => p.Id == currentKartId);

            if (currentKart == null)
            {
                Wireframe.PresentMainMenu(null, Localization.Get("no_kart_selected"));
                return;
            }

            // Example: a cost of 5 with 4 energy opens the energy popup.
            if (cupCache.CurrentCup.Config.EnergyCostPerRace > playerCache.Energy)
            {
                vcFactory.OpenEnergyPopup(Wireframe);
                return;
            }

            if (cupCache.CurrentCup.IsKartDecommissioned(currentKartId))
            {
                vcFactory.OpenRebuildPopup(Wireframe, currentKartId, cupCache.CurrentCup.CupId);
                return;
            }

            if (checkLowEndurance)
            {
                var playerProfile = clientFactory.CreatePlayerProfile(currentKartId);
                var attributes = KartPhysicsAttributes.Apply(upgradeConfig, assetsConfig.BaseConfig, playerProfile.Kart.KartAssetData.PhysicsAttributes, playerProfile.Kart.Quality);
                // Warns below 30% of the upgraded maximum endurance. With a maximum of 200 the
                // threshold is 60: status 59 shows the popup, 60 goes on.
                if (attributes.Endurance * 0.3f > cupCache.CurrentCup.GetKartStatus(currentKartId).Endurance)
                {
                    DisplayLowEndurancePopup();
                    return;
                }
            }

            // all good
            if (cupCache.CurrentCup.Config.EnergyCostPerRace <= playerCache.Energy && !cupCache.CurrentCup.IsKartDecommissioned(currentKartId))
            {
                // The loading view is shown before the race load is queued.
                Wireframe.PresentLoadingView("loading");
                // The race kart is recorded on the cup before the race is created.
                cupCache.CurrentCup.CurrentRaceKartId = currentKartId;
                // Spawn slots come from CalculateRaceSpawnPosition. Gameplay is presented through
                // the callback once loading finishes.
                ILoadProgress loadRace = raceFactory.CreateStoryRace(playerCache.Id, cupCache.CurrentCup.TrackId, Racers(currentKartId, cupCache.CurrentCup.BotRacers), CalculateRaceSpawnPosition, Wireframe, vc => { Wireframe.PresentGameplay(vc, null); });
                Wireframe.AddLoadProgress(loadRace);
                return;
            }

            // Reached only when the repeated energy and rebuild check above fails.
            Wireframe.PresentMainMenu(null, Localization.Get("failed_to_start_race"));
        }

        void DisplayLowEndurancePopup()
        {
            var popup = createGenericPopup();
            popup.Setup(Localization.Get("low_endurance"), Localization.Get("low_endurance_popup_text"));
            popup.SetupTwoButtons(
                
                "YES", () =>
                {
                    // Retries with the low-endurance check off, so this popup does not come back.
                    popup.Close();
                    TryStartRace(false);
                }, 
                "NO", () =>
                {
                    // The callback is set before Close so the endurance popup opens after this
                    // popup has closed.
                    popup.AfterCloseCallback = () =>
                    {
                        vcFactory.OpenEndurancePopup(Wireframe, currentKartId, cupCache.CurrentCup.CupId);
                    };
                    popup.Close();
                }, 
                GenericPopupView.IconType.IconTypeNone, 
                GenericPopupView.IconType.IconTypeNone
            );

            popup.PresentOver(this);
        }


        void ExitButtonCallback()
        {
            var popup = createGenericPopup();
            // Title and message are literal strings, not Localization keys.
            popup.Setup("Exit Cup", "Are you sure?");
            popup.SetupTwoButtons(
                "YES",
                () =>
                {
                    popup.Close();
                    // Shows a requesting state during the ExitCup call. The callback ignores its
                    // result and returns to the main menu in every case.
                    Wireframe.PresentRequesting();
                    clientFactory.CupClient.ExitCup(cupCache.CurrentCup.CupId,
                    _ =>
                    {
                        Wireframe.DismissRequesting();
                        Wireframe.PresentMainMenu();
                    });
                },
                "NO",
                () =>
                {
                    popup.Close();
                }
            );

            popup.PresentOver(this);
        }

        /// <summary>
        /// Keeps each racer's slot from previous results. With no results yet, every racer takes
        /// ctx.Index. A racer missing from the results also falls back to ctx.Index.
        /// SingleOrDefault throws if a player id appears twice.
        /// </summary>
        int CalculateRaceSpawnPosition(RaceSpawnPositionContext ctx)
        {
            var cupResults = cupCache.CurrentCup.CupResults;
            if (cupResults is null)
            {
                // Use default; this is the first time we're racing it; player was never spawned
                return ctx.Index;
            }

            var result = cupResults.SingleOrDefault(cr => cr.PlayerId == ctx.PlayerId);

            // reuse last position
            return result?.Position ?? ctx.Index;
        }

        /// <summary>
        /// Swaps the two karts' list positions. FindIndex gives -1 for an unknown id, and indexing
        /// with it throws.
        /// </summary>
        void SwapMainKart(string newId, string currentId)
        {
            var index = partyKarts.FindIndex(k => k.Id == currentId);
            var newIndex = partyKarts.FindIndex(k => k.Id == newId);

            var temp = partyKarts[index];
            partyKarts[index] = partyKarts[newIndex];
            partyKarts[newIndex] = temp;
        }

        void KartCellCallback(string id)
        {
            // Selecting the current kart again does nothing.
            if (id == currentKartId)
            {
                return;
            }

            // The chosen kart takes the current kart's slot at index 0. Example: [A,B,C] with A
            // current, tapping C gives [C,B,A].
            SwapMainKart(id, currentKartId);
            currentKartId = id;

            View.SetupPartyCells(partyKarts);

            SetupKartAttributesView();
            Wireframe.GarageController.SetKart(currentKartId);
        }

        void SetupKartAttributesView()
        {
            var currentKart = kartCache.GetKart(currentKartId);
            var partyKart = partyKarts.SingleOrDefault(p => p.Id == currentKartId);
            // Karts outside the party get the plain kart info, without party endurance.
            if (partyKart != null)
            {
                View.KartInfoView.SetPartyKart(currentKart, partyKart);
            }
            else
            {
                View.KartInfoView.SetKart(currentKart);
            }
            SetupKartAttributesPolygon();
        }

        /// <summary>
        /// Computes upgraded attributes for the current kart. It also computes a preview set only
        /// when a better-quality kart is passed in.
        /// </summary>
        void SetupKartAttributesPolygon(Metagame.Kart upgradedKartPreview = null)
        {
            var kartMeta = kartCache.GetKart(currentKartId);

            KartPhysicsAttributes attributes = KartPhysicsAttributes.Apply(upgradeConfig, assetsConfig.BaseConfig, kartMeta.AssetData.PhysicsAttributes, kartMeta.Quality);
            // The kart's own tier is passed along with the attributes, both here and in
            // SetupAttributes below.
            AttributesData[] attrData = View.KartInfoView.EvaluateAttributePercentages(kartMeta.Quality.Tier, attributes, upgradeConfig, assetsConfig);
            AttributesData[] previewAttrData = null;

            // if preview is given and preview quality is greater than original kart quality
            if (upgradedKartPreview != null && KartQuality.BetterThan(upgradedKartPreview.Quality, kartMeta.Quality))
            {
                KartPhysicsAttributes previewAttributes = KartPhysicsAttributes.Apply(upgradeConfig, assetsConfig.BaseConfig, upgradedKartPreview.AssetData.PhysicsAttributes, upgradedKartPreview.Quality);
                previewAttrData = View.KartInfoView.EvaluateAttributePercentages(upgradedKartPreview.Quality.Tier, previewAttributes, upgradeConfig, assetsConfig);
            }

            // previewAttrData stays null when there is no better preview.
            View.KartInfoView.SetupAttributes(kartMeta.Quality.Tier, attrData, previewAttrData);
        }
    }
}
