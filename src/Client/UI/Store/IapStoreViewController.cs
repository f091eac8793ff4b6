/*
 * Lists the purchasable store products whose Id contains a given currency string as a grid of
 * cells, and runs their purchase. The constructor builds the cell collection and fills it
 * immediately. Presenting registers the controller as the IAP delegate and plays the scale
 * animation. Clicking a cell shows the requesting overlay and starts a store purchase. The
 * purchase callback closes the overlay, then either grants the product's rewards and rebuilds the
 * grid, or shows an error popup. The initialization and item-update callbacks also rebuild the
 * grid.
 */
using System;
using System.Linq;
using BRIBEVEL.Kart.Client.Metagame;
using BRIBEVEL.Kart.Client.UI.Common;
using BRIBEVEL.Kart.Client.UI.Framework;
using BRIBEVEL.Kart.Utils;
using BRIBEVEL.Modules.Iap;
using UnityEngine;

namespace BRIBEVEL.Kart.Client.UI.Store
{
    public class IapStoreViewController : RootViewController<StoreItemsView>, ICellCollectionDelegate, IIapDelegate
    {
        private readonly ViewFactory vFactory;
        private readonly IapCache iapCache;
        private readonly PlayerCache playerCache;
        private readonly InventoryCache inventoryCache;
        private CellCollectionController cellController;
        /// <summary>
        /// Substring that UpdateCells looks for in each product Id.
        /// </summary>
        private readonly string currencyType;

        public IapStoreViewController(GameObject viewPrefab, SceneWireframe wireframe, Transform parent, ViewFactory vFactory, IapCache iapCache, PlayerCache playerCache, InventoryCache inventoryCache, string currencyType) : base(viewPrefab, wireframe, parent)
        {
            this.iapCache = iapCache;
            this.playerCache = playerCache;
            this.inventoryCache = inventoryCache;
            this.vFactory = vFactory;
            this.currencyType = currencyType;
            Setup();
        }

        private void Setup()
        {
            // The controller passes itself as the delegate, so CanSelectCell lets every cell be
            // selected.
            cellController = new CellCollectionController(-1, this, View.CellCollection);
            UpdateCells();
        }

        public override void OnPresent()
        {
            IapUtils.SetIapDelegate(this);
            cellController.PerformAnimation(CellTransition.Scale);
        }

        public override void OnDismiss()
        {
            // Pairs with OnPresent, so the delegate is set only between presentation and
            // dismissal.
            IapUtils.SetIapDelegate(null);
        }

        public override void OnApplicationFocus(bool focus)
        {
        }

        public override void OnApplicationPause(bool pause)
        {
        }

        public void SubscriptionUpdateEvent(SubscriptionEvent obj)
        {

        }

        public void ItemUpdateEvent(IapEvent obj)
        {
            UpdateCells();
        }

        public void InitializedEvent(IapEvent obj)
        {
            UpdateCells();
        }

        public void PurchaseEvent(Transaction obj)
        {
            // Closed first, so the overlay opened in OnCellClick goes away on both success and
            // failure.
            Wireframe.DismissRequesting();

            if (obj.Error == ErrorCode.PURCHASE_SUCCESS)
            {
                // Rewards come from the cached product for the returned SKU. Because of the
                // null-conditional calls, a product with no reward map grants nothing.
                RewardMap reward = iapCache.GetIap(obj.ProductSku).Rewards;
                reward?.GiveItemsTo(inventoryCache);
                reward?.GiveCurrenciesTo(playerCache);
                
                UpdateCells();
            }
            else
            {
                Debug.Log(obj.Error);
                Wireframe.PresentPopup(Localization.Get("error"), Localization.Get("iap_error"),
                Localization.Get("ok"), null);
            }
        }

        void ICellCollectionDelegate.OnCellsUpdated(int tag)
        {
        }

        bool ICellCollectionDelegate.CanSelectCell(int tag)
        {
            return true;
        }

        private void UpdateCells()
        {
            // Filters on the product's Id but keys each cell by the dictionary key, which
            // CreateIapCellView and OnCellClick use for lookups. For example, with currencyType
            // "coins", an Id "pack_coins_small" is kept.
            var cells = iapCache.GetIaps().Where(kvp => kvp.Value.Id.Contains(currencyType))
                .Select(k => new Cell { ItemId = k.Key }).ToArray();

            // An empty filter result shows the no-item text instead of an empty grid.
            View.SetNoItemViewEnabled(!cells.Any());
            cellController.Reset(cells, CreateIapCellView, CellTransition.Scale);
        }

        private CellView CreateIapCellView(CellContext ctx)
        {
            CellView cv;
            // Offer products get the offer layout and all others get the simple layout.
            if (iapCache.GetIap(ctx.ItemId).IsOffer())
            {
                cv = vFactory.CreateOfferIapCellView(View.GridContent, iapCache.GetIap(ctx.ItemId));
            }
            else
            {
                cv = vFactory.CreateSimpleIapCellView(View.GridContent, iapCache.GetIap(ctx.ItemId));
            }

            cv.SetupInput(ctx.Index, OnCellClick);

            return cv;
        }

        private void OnCellClick(CellView cv)
        {
            Wireframe.PresentRequesting();
            // cv.Index is the position set in SetupInput, so it indexes the same cell array that
            // Reset received.
            Iap.Buy(cellController.AllCells()[cv.Index].ItemId, "IapStoreViewController");
        }
    }
}
