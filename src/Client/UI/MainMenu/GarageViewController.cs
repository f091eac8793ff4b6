/*
 * Controls the 3D garage scene of the main menu. It builds kart and gacha models through the view
 * factory, hands them to its GarageView, and forwards top-bar requests to a shared
 * TopBarViewController. OnPresent sets up the view, presents the top bar and subscribes to its
 * currency-diff event; OnDismiss stops the camera, dismisses the top bar and unsubscribes. The two
 * must run in pairs, because a second OnPresent without a dismiss attaches the handler twice.
 * Camera focus follows the topmost state of the wireframe's scene context.
 */
using BRIBEVEL.Kart.Client.Metagame;
using BRIBEVEL.Kart.Client.UI.Framework;
using BRIBEVEL.Kart.Client.UI.Store;
using BRIBEVEL.Kart.Utils;
using UnityEngine;
using UnityEngine.Assertions;

namespace BRIBEVEL.Kart.Client.UI.MainMenu {
    public class GarageViewController : RootViewController<GarageView> {
        private readonly TopBarViewController topBarVc;
        private readonly ViewFactory vFactory;
        private readonly KartCache kartCache;
        private readonly AssetsConfig assetsConfig;
        private Metagame.Kart featuredKart;
        /// <summary>
        /// Gacha3D component of the most recent gacha model. It is null before any SetGacha and
        /// again after ClearGacha.
        /// </summary>
        private Gacha3D gachaToOpen;

        public GarageViewController(GameObject viewPrefab, SceneWireframe wireframe,
            ViewFactory vFactory, KartCache kartCache, AssetsConfig assetsConfig,
            TopBarViewController topBarVc) : base(viewPrefab, wireframe) {
            this.kartCache = kartCache;
            this.assetsConfig = assetsConfig;
            this.topBarVc = topBarVc;
            this.vFactory = vFactory;
        }

        public override void OnPresent() {
            SetupView();
            topBarVc.OnPresent();
            topBarVc.OnCurrencyDiffAnimationStarted += OnCurrencyAnimation;
            // QualitySettings is global to the application, so this shadow distance also applies
            // to whatever renders after the garage, until something else changes it.
            QualitySettings.shadowDistance = 20f;
        }

        public override void OnDismiss() {
            View.StopCamera();
            topBarVc.OnDismiss();
            topBarVc.OnCurrencyDiffAnimationStarted -= OnCurrencyAnimation;
        }

        public override void OnApplicationFocus(bool focus) {
        }

        public override void OnApplicationPause(bool pause) {
        }

        public void UpdateTopBarBackButton() {
            topBarVc.UpdateBackButton();
        }

        public void ShowTopBar() {
            topBarVc.ShowView();
        }

        public void HideTopBar() {
            topBarVc.HideView();
        }

        public void ShowFeedbackMessage(string message) {
            View.Feedback.ShowMessage(message);
        }

        public void SetFeaturedKart(string kartIdOrKey) {
            // An id already in the cache returns the cached kart; any other string is handed to
            // the cache's factory as a key to build a new kart.
            var kart = kartCache.KartIds.Contains(kartIdOrKey) ? kartCache.GetKart(kartIdOrKey)
                : kartCache.KartFactory.Create(kartIdOrKey);
            SetFeaturedKart(kart);
        }

        public void SetKart(string kartIdOrKey) {
            var kart = kartCache.KartIds.Contains(kartIdOrKey) ? kartCache.GetKart(kartIdOrKey)
                : kartCache.KartFactory.Create(kartIdOrKey);
            SetKart(kart);
        }

        public void SetFeaturedKart(Metagame.Kart metagameKart) {
            // The model is built with a pilot and named after the kart id, which ties the scene
            // object to its kart.
            var view = vFactory.CreateKartView(metagameKart.AssetData, withPilot: true);
            view.name = metagameKart.Id;
            View.SetFeaturedKart(view);
        }

        public void SetKart(Metagame.Kart metagameKart) {
        }

        /// <summary>
        /// Crea el modelo visual del gacha y lo envia a la vista correspondiente
        /// </summary>
        public void SetGacha(GachaItem gachaItem) {
            // The prefab name comes from the metagame item config entry whose id matches the
            // gacha's id.
            var view = vFactory.CreateGachaView(assetsConfig.MetagameItems.GetById(gachaItem.Gacha.Id).PrefabName);

            // Keeps the Gacha3D component so that GetGacha can return it. GetComponent yields null
            // if the prefab has no such component.
            gachaToOpen = view.GetComponent<Gacha3D>();
            View.SetGacha(view);
        }

        public Gacha3D GetGacha() {
            return gachaToOpen;
        }

        public void ClearGacha() {
            gachaToOpen = null;
            View.ClearGacha();
        }

        public void SetCameraRotationEnabled(bool camRotation) {
            View.SetCameraRotationEnabled(camRotation);
        }

        public void ChangeCameraFocusBasedOnContext() {
            // Without a garage camera there is nothing to refocus, so the call does nothing.
            if (View.GarageCamera == null) {
                return;
            }

            // Only the topmost context state decides. Upgrade, both current-cup states and the
            // kart shop use the upgrade focus; gacha results and every other state use the
            // standard focus.
            switch (Wireframe.Context.Top()) {
                case SceneContext.State.Upgrade:
                case SceneContext.State.CurrentSPCup:
                case SceneContext.State.CurrentMPCup:
                case SceneContext.State.KartShop:
                    View.GarageCamera.ChangeFocusToUpgrade();
                    break;

                case SceneContext.State.GachaResults:
                default:
                    View.GarageCamera.ChangeFocusToStandard();
                    break;
            }
        }

        /// <summary>
        /// Runs the view's own setup first, then attaches the top bar's view to it.
        /// </summary>
        private void SetupView() {
            View.Setup();
            View.SetTopBar(topBarVc.View);
        }

        /// <summary>
        /// Only gains play an animation: an amount of zero or less returns at once. For example, a
        /// Soft diff of 50 flies 50 toward SoftCurrencyPosition. A diff type other than Soft, Hard
        /// or XP plays nothing.
        /// </summary>
        private void OnCurrencyAnimation(TopBarDiff diff) {
            if (diff.DiffAmount <= 0) {
                return;
            }

            if (diff.DiffType == TopBarDiffType.Soft) {
                View.DoSoftCurrencyAnimation(diff.DiffAmount, topBarVc.SoftCurrencyPosition);
            }

            if (diff.DiffType == TopBarDiffType.Hard) {
                View.DoHardCurrencyAnimation(diff.DiffAmount, topBarVc.HardCurrencyPosition);
            }

            if (diff.DiffType == TopBarDiffType.XP) {
                View.DoXPAnimation(diff.DiffAmount, topBarVc.LevelBarPosition);
            }
        }
    }
}
