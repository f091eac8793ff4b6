/*
 * Drives the main menu by wiring the view's buttons to navigation, races and the store, forwarding
 * lifecycle calls to three context panel controllers, and running first-time tutorial steps.
 * OnPresent presents the context panels, then awaits SetupView. SetupView waits behind a
 * requesting overlay until kart data has arrived, then subscribes to the view's events and mounts
 * the panels. After a delay the tutorial is checked; when it starts or resumes a story cup, the
 * featured kart preview and pending offer popup are skipped. Races are built by the race factory,
 * and their load controllers are handed to the wireframe.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using BRIBEVEL.Kart.Client.Gameplay;
using BRIBEVEL.Kart.Client.Metagame;
using BRIBEVEL.Kart.Client.UI.Framework;
using BRIBEVEL.Kart.Client.UI.GameModes;
using BRIBEVEL.Kart.Client.UI.Gameplay;
using BRIBEVEL.Kart.Client.UI.Store;
using BRIBEVEL.Kart.Client.UI.Tutorial;
using BRIBEVEL.Kart.Utils;
using BRIBEVEL.Kart.Utils.Analytics;
using BRIBEVEL.Kart.Utils.RemoteConfig;

namespace BRIBEVEL.Kart.Client.UI.MainMenu {
    public class MainMenuViewController : RootViewController<MainMenuView> {
        private readonly ClientFactory clientFactory;
        private readonly PlayerCache playerCache;
        private readonly GachaCache gachaCache;
        private readonly CupCache cupCache;
        private readonly KartCache kartCache;
        private readonly StoreCache storeCache;
        private readonly TutorialCache tutorialCache;
        private readonly ViewControllerFactory vcFactory;
        private readonly ContextGachaViewController contextGachaVc;
        private readonly ContextMetagameViewController contextMetaVc;
        private readonly ContextOfferViewController contextOfferVc;

        public MainMenuViewController(UnityEngine.GameObject viewPrefab, SceneWireframe wireframe, PlayerCache playerCache,
            ViewControllerFactory vcFactory, ClientFactory clientFactory, GachaCache gachaCache, CupCache
                cupCache, KartCache kartCache, StoreCache storeCache, TutorialCache tutorialCache,
            ContextGachaViewController contextGachaVc, ContextMetagameViewController contextMetaVc,
            ContextOfferViewController contextOfferVc) : base(viewPrefab, wireframe) {
            this.playerCache = playerCache;
            this.vcFactory = vcFactory;
            this.clientFactory = clientFactory;
            this.gachaCache = gachaCache;
            this.cupCache = cupCache;
            this.kartCache = kartCache;
            this.storeCache = storeCache;
            this.tutorialCache = tutorialCache;
            this.contextGachaVc = contextGachaVc;
            this.contextMetaVc = contextMetaVc;
            this.contextOfferVc = contextOfferVc;
        }

        /// <summary>
        /// The view events are subscribed only after the kart request completes, so no button acts
        /// before kart data exists.
        /// </summary>
        private async Task SetupView() {
            Wireframe.PresentRequesting();
            await clientFactory.AsyncRequester.WaitFor(AsyncRequester.AsyncRequest.Karts);
            Wireframe.DismissRequesting();
            
            View.RaceButtonAction += RaceButtonCallback;
            View.QuickRaceButtonAction += QuickRaceButtonCallback;
            View.KartShopButtonAction += KartShopButtonCallback;
            View.UpgradeButtonAction += UpgradeButtonCallback;
            View.GachaButtonAction += StoreButtonCallback;
            View.TasksButtonAction += TasksButtonCallback;

            View.SetContextGacha(contextGachaVc.View);
            View.SetContextMetagame(contextMetaVc.View);
            View.SetContextOffer(contextOfferVc.View);
        }

        private void ShowEquippedKartPreview() {
            Wireframe.GarageController.SetFeaturedKart(kartCache.GetKart(kartCache.EquippedKartId));
        }

        /// <summary>
        /// Because this is async void, OnPresent returns to its caller at the first await, and the
        /// delayed block runs only after SetupView finishes.
        /// </summary>
        public override async void OnPresent() {
            contextGachaVc.OnPresent();
            contextMetaVc.OnPresent();
            contextOfferVc.OnPresent();
            await SetupView();
            
            // When CheckTutorial returns true, a loading view for a story cup is up, so the
            // preview and offer popup are skipped. When it returns false, both run even if a
            // tutorial overlay was shown.
            AsyncUtils.DelayAction(() => {
                if (CheckTutorial()) return;
                ShowEquippedKartPreview();
                CheckPendingOffers();
            }, 32);
        }

        public override void OnDismiss() {
            contextMetaVc.OnDismiss();
            contextGachaVc.OnDismiss();
            contextOfferVc.OnDismiss();
        }

        public override void OnApplicationFocus(bool focus) {}

        public override void OnApplicationPause(bool pause) {}

        /// <summary>
        /// Shows at most one offer popup, over whatever controller is current, and does nothing
        /// when no offer is pending.
        /// </summary>
        private void CheckPendingOffers() {
            var offer = storeCache.GetPendingPresentOffer();
            if (offer == null) return;
            var vc = vcFactory.CreateOfferPopupViewController(Wireframe);
            vc.Setup(offer);
            vc.PresentOver(Wireframe.CurrentViewController);
        }

        private void KartShopButtonCallback() {
            Wireframe.PresentKartShop();
        }

        private void UpgradeButtonCallback() {
            Wireframe.PresentUpgrade(kartCache.EquippedKartId);
        }

        private void TasksButtonCallback() {
            Wireframe.PresentTasks();
        }


        /// <summary>
        /// The game modes controller is built with its view hidden only to run its story mode
        /// entry, and then its view is destroyed. The wait beforehand ensures the current story cup
        /// is loaded.
        /// </summary>
        private async void RaceButtonCallback() {
            Wireframe.PresentRequesting();
            await clientFactory.AsyncRequester.WaitFor(AsyncRequester.AsyncRequest.CurrentStoryCup);
            Wireframe.DismissRequesting();

            var vc = vcFactory.CreateGameModesViewController(Wireframe);
            
            vc.View.gameObject.SetActive(false);
            vc.Setup();
            vc.GoToStoryMode();
            vc.DestroyView();
        }

        private void QuickRaceButtonCallback() {
            var bestKart = kartCache.GetBestKart();
            var kartCC = bestKart.CC;
            var kartId = bestKart.Id;
            // Ordering by fresh GUIDs shuffles the unlocked tracks, so one is picked at random;
            // the result is null when none are unlocked.
            var trackId = cupCache.GetRaceTracksUnlocked().OrderBy(x => Guid.NewGuid()).FirstOrDefault();

            // Quick race needs at least 3 energy. With 2, the energy popup opens and no request is
            // made; with 3, the race client is asked to start.
            if (3 > playerCache.Energy) {
                vcFactory.OpenEnergyPopup(Wireframe);
                return;
            }

            Wireframe.PresentRequesting();
            // The first callback receives the bot racers and builds the quick race; the second is
            // the failure path. Both dismiss the requesting overlay opened above.
            clientFactory.CreateRaceClientCup().StartQuickRace(kartCC, botRacers => {
                Wireframe.DismissRequesting();
                var loadController = vcFactory.CreateRaceFactory().CreateQuickRace(playerCache.Id, trackId, kartId,
                    kartCC, ctx => ctx.Index, botRacers, Wireframe, vc => { 
                        Wireframe.PresentGameplay(vc);
                    });
                Wireframe.AddLoadProgress(loadController);
            }, () => {
                Wireframe.DismissRequesting();
                Wireframe.GarageController.ShowFeedbackMessage("Not enough energy");
            });
        }

        private void StoreButtonCallback() {
            // Opens the store on the offers tab while any offer is available, and on the in-app
            // purchase tab otherwise.
            if (storeCache.AmountAvailableOffers > 0)
                Wireframe.PresentStore(StoreViewController.StoreTab.Offer);
            else Wireframe.PresentStore(StoreViewController.StoreTab.Iap);
        }

        private void OpenGachaButtonCallback(Metagame.Gacha gacha) {
            var gachaItem = gachaCache.GetGachaItem(gacha.Id);
            // When a hard-currency gacha is unaffordable, the purchase popup asks for just the
            // shortfall: a cost of 100 with 60 held requests 40. Any other failure only shows a
            // message.
            if (!gachaCache.CanOpen(gachaItem, playerCache.Soft, playerCache.Hard)) {
                if (gachaItem.Gacha is CurrencyGacha && gachaItem.Gacha.GachaCost.Currency == "hard" &&
                    playerCache.Hard < gachaItem.Gacha.GachaCost.Cost) {
                    vcFactory.CreateBuyIapPopupViewController(Wireframe,
                        gachaItem.Gacha.GachaCost.Cost - playerCache.Hard,
                        "hard").PresentOver(Wireframe.CurrentViewController);
                    return;
                }

                Wireframe.GarageController.ShowFeedbackMessage("Not enough currency.");
                return;
            }

            Wireframe.PresentGachaResults(gachaItem);
        }

        public void ShowMessageFeedback(string msg) {
            Wireframe.GarageController.ShowFeedbackMessage(msg);
        }

        private bool CheckTutorial() {
            if (tutorialCache.IsTutorialDone()) return false;
            // The upgrade hint appears only after tutorial cup 0 is finished, while the upgrade
            // step is incomplete and the player owns at most one kart.
            if (tutorialCache.HasFinishedTutorialCup0() && !tutorialCache.HasCompletedStep(MetagameTutorialStep.Upgrade) && kartCache.Karts.Count <= 1) {
                AnalyticsUtils.TutorialProgressEvent("MenuUpgrade");
                vcFactory.CreateTutorialOverlay(View.UpgradeButtonRect, UpgradeButtonCallback, RelayOverlayPanel.Shape.Default,
                    "Click here to upgrade your Karts!").PresentOver(Wireframe.CurrentViewController);
                return false;
            }
            
            if (tutorialCache.HasFinishedTutorialCup1() && tutorialCache.CurrentStep == MetagameTutorialStep.Race) {
                vcFactory.CreateTutorialOverlay(View.RaceButtonRect, RaceButtonCallback,
                    RelayOverlayPanel.Shape.Default, "Let's race some more! Click here!").PresentOver(Wireframe.CurrentViewController);
                return false;
            }

            // Only this path can return true, which tells OnPresent to skip its follow-up.
            return CheckTutorialCupAutoStart();
        }

        private bool CheckTutorialCupAutoStart() {
            if (tutorialCache.HasCompletedAllSteps) return false;
                        
            // The loading view is shown only when a cup is continued or started.
            var maxKarts = Math.Min(kartCache.Karts.Count, 5);
            var kartIds = kartCache.Karts.Take(maxKarts).Select(k => k.Id).ToArray();
            // We attempt to continue cup if needed
            if (cupCache.IsSPStatusOngoing) {
                Wireframe.PresentLoadingView("loading");
                Continue();
                return true;
            }

            // Time to transition FTUE
            var cupId = cupCache.Record.NextCupIdOrNull(CupStars.One);
            if (cupId == null) return false;
            
            var cc = kartCache.Karts.Take(maxKarts).Sum(k => k.CC);
            Wireframe.PresentLoadingView("loading");
            clientFactory.CupClient.StartStoryCup(cupId, kartIds, cc, Continue);
            return true;

            // Runs once the cup is ready, either directly or as the StartStoryCup callback, and
            // relies on kartIds[0] existing. The first kart races only when energy covers the
            // per-race cost and that kart is not decommissioned in the current cup. In either
            // failing case, the not-enough-energy message is shown.
            void Continue() {
                if (!(cupCache.CurrentCup.Config.EnergyCostPerRace > playerCache.Energy)) {
                    if (!cupCache.CurrentCup.IsKartDecommissioned(kartIds[0])) {
                        kartCache.SetEquippedKartId(kartIds[0], true);
                        cupCache.CurrentCup.CurrentRaceKartId = kartIds[0];
                        var loadController = vcFactory.CreateRaceFactory().CreateStoryRace(playerCache.Id,
                            cupCache.CurrentCup.TrackId, Racers(kartIds[0], cupCache.CurrentCup.BotRacers),
                            ctx => ctx.Index, Wireframe,
                            vc => Wireframe.PresentGameplay(vc));
                        Wireframe.AddLoadProgress(loadController);
                        return;
                    }
                }
                ShowMessageFeedback(Localization.Get("not_enough_energy"));
            }
        }
        
        /// <summary>
        /// Copies the bot profiles into a new list and appends the player's profile for the given
        /// kart last.
        /// </summary>
        private System.Collections.Generic.List<GameplayPlayerProfile> Racers(string kartId,
            System.Collections.Generic.IList<GameplayPlayerProfile> botProfiles) {
            var profiles = botProfiles.ToList();
            profiles.Add(clientFactory.CreatePlayerProfile(kartId));
            return profiles;
        }
    }
}
