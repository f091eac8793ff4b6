/*
 * Runs the ranked cup screen. OnPresent enters the ranked cup and builds the party kart list from
 * the caches. It then binds the view, listens for cup cache updates and, on the first track,
 * starts a race at once. partyKarts and currentKartId are the shared state. The selected kart is
 * kept at index 0 through pairwise swaps, and the cell views mirror that order. A race goes
 * through TryStartRace, which checks selection, energy, decommission and optionally endurance
 * before handing the race to the race factory. OnDismiss undoes the subscriptions, and leaving the
 * cup goes through the cup client and returns to the main menu.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using BRIBEVEL.Kart.App.Loader;
using BRIBEVEL.Kart.Client.Gameplay;
using BRIBEVEL.Kart.Client.Metagame;
using BRIBEVEL.Kart.Client.UI.Common;
using BRIBEVEL.Kart.Client.UI.Framework;
using BRIBEVEL.Kart.Client.UI.GenericPopup;
using BRIBEVEL.Kart.Client.UI.Gameplay;
using BRIBEVEL.Kart.Client.UI.Inventory;
using BRIBEVEL.Kart.Utils;
using UnityEngine;
using Cell = BRIBEVEL.Kart.Client.UI.Common.Cell;
using Localization = BRIBEVEL.Kart.Utils.Localization;

namespace BRIBEVEL.Kart.Client.UI.GameModes
{
    public class RankedCupViewController : RootViewController<RankedCupView>
    {
        private readonly AssetsConfig assetsConfig;
        private readonly UpgradeConfig upgradeConfig;
        private readonly CupCache cupCache;
        private readonly ClientFactory clientFactory;
        private readonly PlayerCache playerCache;
        private readonly KartCache kartCache;
        private readonly InventoryCache inventoryCache;
        private readonly TaskCache taskCache;
        private readonly RaceFactory raceFactory;

        private readonly ViewFactory vFactory;
        private readonly ViewControllerFactory vcFactory;
        private readonly Func<GenericPopupViewController> createGenericPopup;

        /// <summary>
        /// After Setup this list is ordered with the selected kart first. Both CupCacheUpdated and
        /// KartCellCallback read it and change it.
        /// </summary>
        private readonly List<PartyKart> partyKarts;

        private readonly CellCollectionController cellController;

        private string currentKartId;
        private TaskEvent taskEvent;

        public RankedCupViewController(GameObject viewPrefab, SceneWireframe wireframe, PlayerCache playerCache, ViewFactory vFactory, ViewControllerFactory vcFactory, RaceFactory raceFactory, ClientFactory clientFactory, AssetsConfig assetsConfig, UpgradeConfig upgradeConfig, CupCache cupCache, TaskCache taskCache, KartCache kartCache, InventoryCache inventoryCache, Func<GenericPopupViewController> createGenericPopup) : base(viewPrefab, wireframe)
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
            this.taskCache = taskCache;
            this.inventoryCache = inventoryCache;
            this.createGenericPopup = createGenericPopup;

            currentKartId = string.Empty;
            partyKarts = new List<PartyKart>();
            // The cell controller uses the view's cell collection, so View must already exist when
            // the constructor runs.
            cellController = new CellCollectionController(-1, null, View.CupTrackInfoView.CellCollection);
        }

        #region Setup

        /// <summary>
        /// The list is rebuilt from scratch on every call. Endurance comes from the cup's kart
        /// status, capped at the kart's own maximum.
        /// </summary>
        public void Setup()
        {
            // The cup is entered before any of its data is read.
            cupCache.EnterCup(cupCache.RankedCup.CupId);
            var sortedIds = kartCache.SortByBest(cupCache.RankedCup.KartIds);
            var cupKarts = kartCache.GetKarts(sortedIds);
            partyKarts.Clear();
            foreach (var k in cupKarts)
            {
                // For example, a cup status of 120 against a kart maximum of 100 stores 100.
                partyKarts.Add(new PartyKart
                {
                    Id = k.Id,
                    KartView = null,
                    Endurance = Mathf.Min(cupCache.RankedCup.GetKartStatus(k.Id).Endurance, k.PhysicsAttributes.Endurance),
                    MaxEndurance = k.PhysicsAttributes.Endurance,
                    CC = upgradeConfig.CC(k.Quality),
                    Tier = k.Quality.Tier,
                    Icon = k.AssetData.Icon
                });
            }

            // Karts are reordered by CurrentCC, highest first, so 150cc comes before 100cc.
            // List.Sort is not stable, so karts with equal CC may not keep the SortByBest order.
            partyKarts.Sort((k1, k2) => k2.CurrentCC - k1.CurrentCC);

            // The first kart with endurance above zero is chosen, falling back to the first kart.
            // First() throws on an empty party.
            currentKartId = partyKarts.FirstOrDefault(k => k.Endurance > 0)?.Id ?? partyKarts.First().Id;
            // The chosen kart is swapped into index 0, which sets up the selected-first order.
            SwapMainKart(currentKartId, partyKarts.First().Id);
            Wireframe.GarageController.SetKart(currentKartId);
            
            taskEvent = taskCache.GetTaskEvent(cupCache.RankedCup.Config.TaskId);
        }

        /// <summary>
        /// Setup must have filled partyKarts first, because slot count and cell contents are taken
        /// from it.
        /// </summary>
        private void SetupView()
        {
            View.Setup(partyKarts.Count);

            View.SetupPartyCells(partyKarts);

            var track = assetsConfig.Tracks.GetById(cupCache.RankedCup.TrackId);
            View.CupTrackInfoView.SetTrack(track.Name, track.Thumbnail);

          
            // These are added with += here and removed again in OnDismiss.
            View.RaceButtonAction += RaceButtonCallback;
            View.ExitButtonAction += ExitButtonCallback;
            View.FixButtonAction += FixButtonCallback;
            View.KartCellSelectAction += KartCellCallback;
            View.ShowItemsAction += ShowItemsPopupCallback;

            UpdateCells();
            cellController.PerformAnimation();

            // The attribute panel is filled later through AsyncUtils rather than during this call.
            AsyncUtils.DelayAction(SetupKartAttributesView, 32);
        }

        #endregion

        #region ViewController callbacks

        /// <summary>
        /// Setup has to come before SetupView. Calling CupCacheUpdated directly draws the current
        /// cup state without waiting for the first cache event.
        /// </summary>
        public override void OnPresent()
        {
            Setup();
            SetupView();

            cupCache.CacheUpdated += CupCacheUpdated;

            CupCacheUpdated();
            Wireframe.GarageController.SetCameraRotationEnabled(false);
            AutoStartRace();
        }

        /// <summary>
        /// Every subscription made in SetupView and OnPresent is removed here.
        /// </summary>
        public override void OnDismiss()
        {
            cupCache.CacheUpdated -= CupCacheUpdated;
            View.RaceButtonAction -= RaceButtonCallback;
            View.ExitButtonAction -= ExitButtonCallback;
            View.FixButtonAction -= FixButtonCallback;
            View.KartCellSelectAction -= KartCellCallback;
            View.ShowItemsAction -= ShowItemsPopupCallback;
            Wireframe.GarageController.SetCameraRotationEnabled(true);
        }

        public override void OnApplicationFocus(bool focus)
        {
        }

        public override void OnApplicationPause(bool pause)
        {
        }

        #endregion

        /// <summary>
        /// One reward cell is built per first-place reward item, in SortByRelevanceNew order. The
        /// factory lambda looks up each item's amount in the same reward map.
        /// </summary>
        private void UpdateCells()
        {
            ItemAmountMap rewards = cupCache.RankedCup.Config.TrackFirstPlaceRewards;
            List<Cell> cells = new();
            foreach (KeyValuePair<string, int> item in rewards.SortByRelevanceNew())
            {
                cells.Add(new Cell
                {
                    ItemId = item.Key
                });
            }

            cellController.Reset(cells.ToArray(),
                (ctx) =>
                {
                    var itemCell = vFactory.CreateMetagameItemCellViewWithValue(View.CupTrackInfoView.GridContent, ctx.ItemId, rewards[ctx.ItemId]);

                    CellView.EnableTooltip(itemCell, ctx, cellController, Wireframe);
                    return itemCell;
                });
        }

        /// <summary>
        /// TrackIndex 0 is the first track: the race starts straight away and skips the
        /// low-endurance prompt. Later tracks wait for the race button.
        /// </summary>
        private void AutoStartRace()
        {
            if (cupCache.RankedCup.TrackIndex > 0)
                return;

            TryStartRace(checkLowEndurance: false);
        }

        /// <summary>
        /// Runs on every cup cache update and once from OnPresent. It redraws cells and the cup
        /// header, then re-applies the current selection so the start and fix buttons match its
        /// endurance.
        /// </summary>
        private void CupCacheUpdated()
        {
            void UpdatePartyKartsEndurance()
            {
                // Endurance is refreshed only while IsSPStatusOngoing is true. Otherwise the cells
                // are redrawn with the values already held.
                if (!cupCache.IsSPStatusOngoing)
                    return;

                List<global::BRIBEVEL.Kart.Client.Metagame.Kart> cupKarts = kartCache.GetKarts(cupCache.RankedCup.KartIds);
                foreach (PartyKart partyKart in partyKarts)
                {
                    // Every party kart must still be listed in RankedCup.KartIds. Otherwise Find
                    // returns null and the next line throws.
                    global::BRIBEVEL.Kart.Client.Metagame.Kart kart = cupKarts.Find(kv => kv.Id == partyKart.Id);
                    partyKart.Endurance = Mathf.Min(cupCache.RankedCup.GetKartStatus(kart.Id).Endurance, kart.PhysicsAttributes.Endurance);
                }
            }

            UpdatePartyKartsEndurance();
            
            View.SetupPartyCells(partyKarts);

            // TrackIndex is shown one-based: index 2 is displayed as track 3.
            View.CupTrackInfoView.SetCup(Localization.Get(cupCache.RankedCup.CupId), cupCache.RankedCup.TrackIndex + 1, cupCache.RankedCup.Config.NumberOfTracks, cupCache.RankedCup.Config.CCRecommended);
            // An endurance of approximately zero counts as decommissioned here, which enables the
            // fix button and disables the start button.
            View.OnKartCell(currentKartId, Mathf.Approximately(partyKarts.Find(pk => pk.Id == currentKartId).Endurance, 0));
        }

        /// <summary>
        /// The popup starts from five consumable types and drops the single-kart refill when the
        /// selected kart is full. It drops the team refill when every party kart is full. It then
        /// lists only inventory consumables whose type is still in the list.
        /// </summary>
        private void ShowItemsPopupCallback()
        {
            List<string> types = new()
            {
                "endurance",
                "teamEndurance",
                "rebuild",
                "teamRebuild",
                "energyRefill"
            };

            PartyKart thisKart = partyKarts.SingleOrDefault(p => p.Id == currentKartId);
            if (thisKart != null)
            {
                if (thisKart.Endurance >= thisKart.MaxEndurance)
                    types.Remove("endurance");
            }

            if (partyKarts.All(pk => pk.Endurance >= pk.MaxEndurance))
                types.Remove("teamEndurance");

            List<ConsumableItem> consumableItems = new();
            foreach (KeyValuePair<string, Item> kv in inventoryCache.ConsumableItems)
            {
                if (kv.Value is ConsumableItem item && types.Contains(item.Type))
                {
                    consumableItems.Add(item);
                }
            }

            ConsumeItemPopupViewController view = vcFactory.CreateConsumeItemPopupViewController(consumableItems);
            view.SetupForCupItem(currentKartId, cupCache.RankedCup.CupId);
            view.PresentOver(this);
        }

        /// <summary>
        /// Nothing happens when the selected kart exists but the cup does not report it as
        /// decommissioned.
        /// </summary>
        private void FixButtonCallback()
        {
            PartyKart kart = partyKarts.SingleOrDefault(p => p.Id == currentKartId);
            if (kart == null)
            {
                Wireframe.PresentMainMenu(null, Localization.Get("no_kart_selected"));
            }
            else if (cupCache.RankedCup.IsKartDecommissioned(kart.Id))
            {
                vcFactory.OpenRebuildPopup(Wireframe, currentKartId, cupCache.RankedCup.CupId);
            }
        }

        private void RaceButtonCallback()
        {
            TryStartRace(checkLowEndurance: true);
        }

        /// <summary>
        /// Checks run in order: a selected kart, enough energy, not decommissioned, then optionally
        /// the low-endurance prompt. Only the first failing check shows its popup.
        /// </summary>
        public void TryStartRace(bool checkLowEndurance)
        {
            // Bot profiles come first and the player's profile is appended last.
            List<GameplayPlayerProfile> Racers(string kartId, IList<GameplayPlayerProfile> botProfiles)
            {
                List<GameplayPlayerProfile> racers;
                racers = new List<GameplayPlayerProfile>(botProfiles);
                racers.Add(clientFactory.CreatePlayerProfile(kartId));
                return racers;
            }

            PartyKart thisKart = partyKarts.SingleOrDefault(p => p.Id == currentKartId);
            if (thisKart == null) // sanity
            {
                Wireframe.PresentMainMenu(null, Localization.Get("no_kart_selected"));
            }
            else if (cupCache.RankedCup.Config.EnergyCostPerRace > playerCache.Energy)
            {
                vcFactory.OpenEnergyPopup(Wireframe);
            }
            else if (cupCache.RankedCup.IsKartDecommissioned(currentKartId))
            {
                vcFactory.OpenRebuildPopup(Wireframe, currentKartId, cupCache.RankedCup.CupId);
            }
            else
            {
                if (checkLowEndurance)
                {
                    GameplayPlayerProfile profile = clientFactory.CreatePlayerProfile(currentKartId);
                    
                    var configValue = KartPhysicsAttributes.Apply(upgradeConfig, assetsConfig.BaseConfig, profile.Kart.KartAssetData.PhysicsAttributes, profile.Kart.Quality).Endurance;
                    // The threshold is 30% of the upgraded maximum endurance. For a maximum of 200
                    // the limit is 60, so a current endurance of 50 shows the prompt and stops.
                    if (configValue * 0.3f > cupCache.RankedCup.GetKartStatus(currentKartId).Endurance)
                    {
                        DisplayLowEndurancePopup();
                        return;
                    }
                }

                // Energy and decommission are checked again right before loading. If either fails,
                // the main menu opens with a failure message.
                if (cupCache.RankedCup.Config.EnergyCostPerRace <= playerCache.Energy && !cupCache.RankedCup.IsKartDecommissioned(currentKartId))
                {
                    Wireframe.PresentLoadingView("loading");

                    // The kart used for this race is stored on the cup before the loader is
                    // created.
                    cupCache.RankedCup.CurrentRaceKartId = currentKartId;

                    var raceLoader = raceFactory.CreateStoryRace(playerCache.Id, cupCache.RankedCup.TrackId, Racers(currentKartId, cupCache.RankedCup.BotRacers), CalculateRaceSpawnPosition, Wireframe, (vc) =>
                    {
                        Wireframe.PresentGameplay(vc);
                    });
                    
                    Wireframe.AddLoadProgress(raceLoader);
                }
                else
                {
                    Wireframe.PresentMainMenu(null, Localization.Get("failed_to_start_race"));
                }
            }
        }

        /// <summary>
        /// YES closes the popup and retries without the endurance check, so the prompt does not
        /// come back. NO sets AfterCloseCallback before closing, so the endurance popup opens only
        /// after this one has closed.
        /// </summary>
        private void DisplayLowEndurancePopup()
        {
            GenericPopupViewController popup = createGenericPopup.Invoke();
            popup.Setup(Localization.Get("low_endurance"), Localization.Get("low_endurance_popup_text"));
            popup.SetupTwoButtons(
                "YES",
                () =>
                {
                    popup.Close();
                    TryStartRace(false);
                },
                "NO",
                () =>
                {
                    popup.AfterCloseCallback = () =>
                    {
                        vcFactory.OpenEndurancePopup(Wireframe, currentKartId, cupCache.RankedCup.CupId);
                    };
                    popup.Close();
                });

            popup.PresentOver(this);
        }

        /// <summary>
        /// On YES, the requesting overlay stays up until the ExitCup reply arrives. The reply
        /// argument is ignored and the player is sent to the main menu.
        /// </summary>
        private void ExitButtonCallback()
        {
            GenericPopupViewController popup = createGenericPopup.Invoke();
            popup.Setup("Exit Cup", "Are you sure?");
            popup.SetupTwoButtons(
                "YES",
                () =>
                {
                    popup.Close();
                    Wireframe.PresentRequesting();
                    // ExitCup drops the ranked cup from the cache before the answer's update comes, so
                    // the screen stops listening first.
                    cupCache.CacheUpdated -= CupCacheUpdated;
                    clientFactory.CupClient.ExitCup(cupCache.RankedCup.CupId,
                        _ =>
                        {
                            Wireframe.DismissRequesting();
                            Wireframe.PresentMainMenu();
                        });
                },
                "NO",
                () => popup.Close());

            popup.PresentOver(this);
        }

        /// <summary>
        /// A racer found in the previous cup results keeps that result's Position. Otherwise, or
        /// when there are no results yet, the loader's own index is used. SingleOrDefault throws if
        /// a player appears twice.
        /// </summary>
        private int CalculateRaceSpawnPosition(RaceSpawnPositionContext ctx)
        {
            List<Protos.CupResult> cupResults = cupCache.RankedCup.CupResults;
            if (cupResults == null)
                return ctx.Index;

            return cupResults.SingleOrDefault(cr => cr.PlayerId == ctx.PlayerId)?.Position ?? ctx.Index;
        }

        /// <summary>
        /// Swaps the two entries in place. Equal ids leave the list unchanged, and an id that is
        /// not in the list makes FindIndex return -1, so the indexer throws.
        /// </summary>
        private void SwapMainKart(string newId, string currentId)
        {
            int currentIndex = partyKarts.FindIndex(k => k.Id == currentId);
            int newIndex = partyKarts.FindIndex(k => k.Id == newId);

            PartyKart currentPartyKart = partyKarts[currentIndex];
            partyKarts[currentIndex] = partyKarts[newIndex];
            partyKarts[newIndex] = currentPartyKart;
        }

        /// <summary>
        /// Re-selecting the current kart does nothing. Otherwise the current kart sits at index 0,
        /// so the swap moves the new kart to index 0 and the old one into its slot.
        /// </summary>
        private void KartCellCallback(string id)
        {
            if (id == currentKartId)
                return;

            SwapMainKart(id, currentKartId);

            currentKartId = id;
            View.SetupPartyCells(partyKarts);
            SetupKartAttributesView();
            Wireframe.GarageController.SetKart(currentKartId);
        }

        /// <summary>
        /// A kart in the party shows its party data such as endurance, and any other kart shows its
        /// plain data.
        /// </summary>
        private void SetupKartAttributesView()
        {
            global::BRIBEVEL.Kart.Client.Metagame.Kart kart = kartCache.GetKart(currentKartId);
            PartyKart partyKart = partyKarts.SingleOrDefault(p => p.Id == currentKartId);
            if (partyKart != null)
                View.KartInfoView.SetPartyKart(kart, partyKart);
            else
                View.KartInfoView.SetKart(kart);

            SetupKartAttributesPolygon();
        }

        /// <summary>
        /// The preview bars are computed only for a preview whose quality is strictly better. With
        /// no argument, as called here, only the current attributes are drawn.
        /// </summary>
        private void SetupKartAttributesPolygon(global::BRIBEVEL.Kart.Client.Metagame.Kart upgradedKartPreview = null)
        {
            global::BRIBEVEL.Kart.Client.Metagame.Kart kart = kartCache.GetKart(currentKartId);
            KartPhysicsAttributes attributes = KartPhysicsAttributes.Apply(upgradeConfig, assetsConfig.BaseConfig, kart.AssetData.PhysicsAttributes, kart.Quality);
            AttributesData[] percentages = View.KartInfoView.EvaluateAttributePercentages(kart.Quality.Tier, attributes, upgradeConfig, assetsConfig);
            AttributesData[] upgradedPercentages = null;
            if (upgradedKartPreview != null && KartQuality.BetterThan(upgradedKartPreview.Quality, kart.Quality))
            {
                var previewAttributes = KartPhysicsAttributes.Apply(upgradeConfig, assetsConfig.BaseConfig, upgradedKartPreview.AssetData.PhysicsAttributes, upgradedKartPreview.Quality);
                upgradedPercentages = View.KartInfoView.EvaluateAttributePercentages(upgradedKartPreview.Quality.Tier, previewAttributes, upgradeConfig, assetsConfig);
            }

            View.KartInfoView.SetupAttributes(kart.Quality.Tier, percentages, upgradedPercentages);
        }
    }
}
