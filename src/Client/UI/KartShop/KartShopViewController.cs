/*
 * Drives the kart shop screen, a carousel with one cell per kart key that lists the configured
 * shop keys first and then owned keys not in the shop. Left and right buttons and cell clicks only
 * move the carousel through ScrollViewSelection. When the carousel reports a settled index, the
 * controller changes the current kart, refreshes its buy, owned or equipped state, shows it in the
 * garage and draws its attribute polygon. Buying first checks the player's currency, then either
 * opens a purchase popup or sends the request. Kart cache updates refresh the state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BRIBEVEL.Kart.Client.Metagame;
using BRIBEVEL.Kart.Client.UI.Common;
using BRIBEVEL.Kart.Client.UI.Framework;
using BRIBEVEL.Kart.Client.UI.GameModes;
using BRIBEVEL.Kart.Client.UI.MainMenu;
using UnityEngine;

namespace BRIBEVEL.Kart.Client.UI.KartShop
{
    /// <summary>
    /// Handles the behaviour of the Garage screen
    /// </summary>
    public class KartShopViewController : RootViewController<KartShopView>
    {
        private readonly ViewFactory vFactory;
        private readonly ViewControllerFactory vcFactory;

        private readonly KartCache kartCache;
        private readonly PlayerCache playerCache;
        private readonly KartConfig kartConfig;
        private readonly AssetsConfig assetsConfig;
        private readonly UpgradeConfig upgradeConfig;
        private readonly KartClient kartClient;
        private readonly CellCollectionController cellController;
        private readonly List<RectTransform> listItemsRects = new List<RectTransform>();
        private readonly List<string> shopKartKeyTs = new List<string>();
        private string currentKartKeyT = string.Empty;
        private int currIdx = 0;

        #region Cosntructor

        public KartShopViewController(GameObject viewPrefab,
            SceneWireframe wireframe,
            ViewControllerFactory vcFactory,
            ViewFactory vFactory,
            KartCache kartCache,
            PlayerCache playerCache,
            KartConfig kartConfig,
            AssetsConfig assetsConfig,
            UpgradeConfig upgradeConfig,
            KartClient kartClient) : base(viewPrefab, wireframe, null)
        {
            this.vcFactory = vcFactory;
            this.vFactory = vFactory;
            this.kartCache = kartCache;
            this.playerCache = playerCache;
            this.kartConfig = kartConfig;
            this.assetsConfig = assetsConfig;
            this.upgradeConfig = upgradeConfig;
            this.kartClient = kartClient;

            cellController = new CellCollectionController(-1, null, View.CellCollection);

            // shopKartKeyTs backs the cells, so an index reported by the carousel maps straight
            // back to a key here. Shop keys A and B plus owned keys B and C give A, B, C.
            shopKartKeyTs.AddRange(this.kartConfig.KartShopKeys);
            // The list is built only here. Keys owned later that are absent from the shop config
            // do not appear until a new controller is created.
            shopKartKeyTs.AddRange(kartCache.KartKeyTs.Where(kartKeyT => !this.kartConfig.KartShopKeys.Contains(kartKeyT)));
        }

        #endregion

        #region Overriden Methods

        public override void OnPresent()
        {
            SetupView();
            // This matches the carousel, which SetupView snaps to item 0.
            currIdx = 0;

            kartCache.CacheUpdated += KartCacheUpdated;

            // Garage camera rotation is off while the shop is shown and is turned back on in
            // OnDismiss.
            Wireframe.GarageController.SetCameraRotationEnabled(false);
        }

        private void SetKartInGarage()
        {
            Wireframe.GarageController.SetFeaturedKart(currentKartKeyT);
        }

        public override void OnDismiss()
        {
            Wireframe.GarageController.SetCameraRotationEnabled(true);
            kartCache.CacheUpdated -= KartCacheUpdated;
        }

        public override void OnApplicationFocus(bool focus)
        {
        }

        public override void OnApplicationPause(bool pause)
        {
        }

        #endregion

        #region UI Lifecycle

        /// <summary>
        /// Sets up the UI for the current kart
        /// </summary>
        /// <param name="kartKeyT"></param>
        private void SetCurrentKartKeyT(string kartKeyT)
        {
            // currentKartKeyT starts empty, so the first reported kart always passes this check.
            if (kartKeyT == currentKartKeyT)
                return;

            currentKartKeyT = kartKeyT;
            UpdateStatus();
            SetKartInGarage();
            SetupKartAttributesPolygon();
        }

        /// <summary>
        /// Updates the view according to the status of the currentKartKeyT (owned, can buy or equipped)
        /// </summary>
        private void UpdateStatus()
        {
            // A kart that is not owned gives CanBuy. An owned kart whose id equals the equipped id
            // gives Equipped, and any other owned kart gives Owned.
            KartShopStatus status = KartShopStatus.CanBuy;
            if (kartCache.KartKeyTs.Contains(currentKartKeyT))
            {
                if (kartCache.GetKartIdForKeyT(currentKartKeyT) == kartCache.EquippedKartId)
                {
                    status = KartShopStatus.Equipped;
                }
                else
                {
                    status = KartShopStatus.Owned;
                }
            }

            // The buttons and label follow the status, and the kart info panel is refreshed for
            // every status. The price is set only for CanBuy.
            View.SetupKartInfo(status);
            View.SetKartInfo(Wireframe.MetagameUtils.GetKart(currentKartKeyT));

            if (status == KartShopStatus.CanBuy)
            {
                Sprite buySprite = null;
                // A hard cost of -1 means no hard price, and the soft price is shown instead.
                int cost = -1;
                // For a hard cost of -1 and a soft cost of 500, the soft sprite and 500 are shown.
                if (kartConfig.ShopHardCost(currentKartKeyT) == -1)
                {
                    buySprite = assetsConfig.MetagameItems.GetItemSprite("soft");
                    cost = kartConfig.ShopSoftCost(currentKartKeyT);
                }
                else
                {
                    buySprite = assetsConfig.MetagameItems.GetItemSprite("hard");
                    cost = kartConfig.ShopHardCost(currentKartKeyT);
                }

                View.SetBuyCost(buySprite, cost);
            }
        }

        /// <summary>
        /// Sets up the view
        /// </summary>
        private void SetupView()
        {
            View.Setup(OnLeft, OnRight, OnBuy, OnEquip);
            UpdateCells();
            cellController.PerformAnimation(CellTransition.Scale);
            // The carousel raises this once its movement settles, passing its current item index.
            View.ScrollViewSelection.EventKartSelected += (idx) =>
            {
                 SetCurrentKartKeyT(shopKartKeyTs[idx]);
            };
           // SetUp reads listItemsRects[0], so at least one shop key is required.
           View.ScrollViewSelection.SetUp(listItemsRects, 0);

        }

        #endregion

        #region Cell stuff

        /// <summary>
        /// Updates the cells
        /// </summary>
        private void UpdateCells()
        {
            List<Cell> kartCells = shopKartKeyTs
                .Select(k => new Cell() { ItemId = k })
                .ToList();

            listItemsRects.Clear();
            cellController.Reset(kartCells.ToArray(), CreateKartSelectionCellView, CellTransition.Scale);
        }

        /// <summary>
        /// Creates a cell selecteable view
        /// </summary>
        /// <param name="ctx"></param>
        /// <returns></returns>
        private CellView CreateKartSelectionCellView(CellContext ctx)
        {
            // The display kart is built from the key for owned and unowned karts alike.
            var kart = kartCache.KartFactory.Create(ctx.ItemId);
            var cell = vFactory.CreateKartSelectionCellView(View.GridContent, kart, false, false, false);
            // A click only starts the carousel moving; the current kart changes when the carousel
            // raises its event.
            cell.SetupInput(ctx.Index, (cv) => SetCurrIdx(cv.Index));
            // Rects are appended here and cleared in UpdateCells before the cells are rebuilt.
            listItemsRects.Add(cell.GetComponent<RectTransform>());
            return cell;
        }

        private void SetCurrIdx(int idx)
        {
            currIdx = idx;
            View.ScrollViewSelection.SelectedOnClick(currIdx);
        }
        #endregion

        #region UI Events

        private void OnLeft()
        {
            // Clamped at the start: from index 0 it stays 0.
            SetCurrIdx(currIdx == 0 ? 0 : currIdx - 1);
        }

        private void OnRight()
        {
            // Clamped at the end: with three karts, index 2 stays 2.
            SetCurrIdx(currIdx == shopKartKeyTs.Count - 1 ? shopKartKeyTs.Count - 1 : currIdx + 1);
        }

        private void OnBuy()
        {
            // Hard currency is checked first here, as BuyKart charges it; UpdateStatus shows the
            // same price.
            bool isHardBuy = kartConfig.ShopHardCost(currentKartKeyT) != -1;
            int cost = isHardBuy ? kartConfig.ShopHardCost(currentKartKeyT) : kartConfig.ShopSoftCost(currentKartKeyT);

            bool playerCanBuy = false;
            if (isHardBuy)
            {
                playerCanBuy = playerCache.Hard >= cost;

            }
            else
            {
                playerCanBuy = playerCache.Soft >= cost;
            }

            if (!playerCanBuy)
            {
                // The shortfall is passed to the purchase popup. A cost of 1000 with 300 held
                // gives 700.
                int notEnoughCurrency = cost - (isHardBuy ? playerCache.Hard : playerCache.Soft);
                vcFactory.CreateBuyIapPopupViewController(Wireframe, notEnoughCurrency,
                            isHardBuy ? "hard" : "soft").PresentOver(Wireframe.CurrentViewController);

                Wireframe.GarageController.ShowFeedbackMessage(BRIBEVEL.Kart.Utils.Localization.Get(isHardBuy ? "not_enough_hard" : "not_enough_soft"));
                return;
            }

            Wireframe.PresentRequesting();
            // The requesting overlay is removed on both success and failure. The shown status
            // changes only through KartCacheUpdated.
            kartClient.BuyKart(currentKartKeyT, () => Wireframe.DismissRequesting(), () => Wireframe.DismissRequesting());
        }

        private void OnEquip()
        {
            // The view is not redrawn here; UpdateStatus runs from KartCacheUpdated.
            kartCache.SetEquippedKartId(kartCache.GetKartIdForKeyT(currentKartKeyT));
        }

        #endregion

        #region Cache events

        /// <summary>
        /// Invoked whenever the cache is updated
        /// </summary>
        private void KartCacheUpdated()
        {
            // Any kart cache change re-runs the status, so a change to owned or equipped karts is
            // reflected without moving the carousel.
            UpdateStatus();
        }

        #endregion

        private void SetupKartAttributesPolygon()
        {
            string kartId = kartCache.GetKartIdForKeyT(currentKartKeyT);
            // When the id is null or not among the owned ids, a fresh kart built from the key is
            // used instead.
            bool kartOwned = kartId != null && kartCache.KartIds.Contains(kartId);
            var kart = kartOwned ? kartCache.GetKart(kartId) : kartCache.KartFactory.Create(currentKartKeyT);
            // Upgrade config, base config and the kart's quality are applied to its physics
            // attributes. The results are then turned into percentages for its tier.
            var finalAttributes = Metagame.KartPhysicsAttributes.Apply(upgradeConfig, assetsConfig.BaseConfig,
                kart.AssetData.PhysicsAttributes, kart.Quality);

            var percentages = View.KartInfoView.EvaluateAttributePercentages(kart.Quality.Tier,
                finalAttributes, upgradeConfig, assetsConfig);

            View.KartInfoView.SetupAttributes(kart.Quality.Tier, percentages, null);
        }
    }
}
