/*
 * Shows the consumable items the player holds as a grid and opens a sale popup for a tapped item.
 * OnPresent builds the view and a cell controller, subscribes to the player and inventory caches,
 * and runs each handler once so the grid fills at once; OnDismiss unsubscribes. Each inventory
 * update rebuilds the cells from ConsumableItems with a positive amount, one cell per item id, and
 * toggles the empty text. Reset is given CreateItemCellView to build cell views, and a click maps
 * the cell index back to its item id.
 */
using System.Linq;
using BRIBEVEL.Kart.Client.Metagame;
using BRIBEVEL.Kart.Client.UI.Common;
using BRIBEVEL.Kart.Client.UI.Framework;
using UnityEngine;

namespace BRIBEVEL.Kart.Client.UI.Inventory
{
    public class InventoryConsumableItemViewController : RootViewController<InventoryConsumableItemView>,
        ICellCollectionDelegate
    {
        private readonly AssetsConfig assetsConfig;

        private readonly ClientFactory clientFactory;

        private readonly PlayerCache playerCache;

        private readonly InventoryCache inventoryCache;

        private readonly ViewFactory vFactory;

        private readonly ViewControllerFactory vcFactory;

        private CellCollectionController cellController;

        public InventoryConsumableItemViewController(GameObject viewPrefab, SceneWireframe wireframe,
            PlayerCache playerCache, ViewFactory vFactory, ViewControllerFactory vcFactory,
            ClientFactory clientFactory, AssetsConfig assetsConfig, InventoryCache inventoryCache) : base(
            viewPrefab,
            wireframe)
        {
            this.vFactory = vFactory;
            this.vcFactory = vcFactory;
            this.clientFactory = clientFactory;
            this.assetsConfig = assetsConfig;
            this.playerCache = playerCache;
            this.inventoryCache = inventoryCache;
        }

        private void SetupView()
        {
            View.Setup();
            // This must run before any cache handler, because UpdateCells calls Reset on this
            // controller.
            cellController = new CellCollectionController(-1, this, View.CellCollection);
        }

        public override void OnPresent()
        {
            SetupView();

            playerCache.CacheUpdated += PlayerCacheUpdated;
            // Calling the handler right after subscribing draws the current state without waiting
            // for the next cache event.
            PlayerCacheUpdated();

            inventoryCache.CacheUpdated += InventoryCacheUpdated;
            InventoryCacheUpdated();
        }

        public override void OnDismiss()
        {
            // Unsubscribing stops a dismissed controller from reacting to cache events, and it
            // pairs with OnPresent so the handlers are not attached twice.
            playerCache.CacheUpdated -= PlayerCacheUpdated;
            inventoryCache.CacheUpdated -= InventoryCacheUpdated;
        }

        public override void OnApplicationFocus(bool focus)
        {
        }

        public override void OnApplicationPause(bool pause)
        {
        }

        bool ICellCollectionDelegate.CanSelectCell(int tag)
        {
            // Consumables are not selected through the delegate; taps go to OnCellClick, which is
            // wired in CreateItemCellView.
            return false;
        }

        void ICellCollectionDelegate.OnCellsUpdated(int tag)
        {
        }

        private void PlayerCacheUpdated()
        {
        }

        private void InventoryCacheUpdated()
        {
            UpdateCells();
        }

        private void UpdateCells()
        {
            // Entries with Amount 0 are dropped, and each remaining id gives one cell whatever its
            // amount. For example, {boost:3, shield:0} yields a single cell for boost.
            var cells = inventoryCache.ConsumableItems
                .Where(i => i.Value.Amount > 0)
                .Select(i => new Cell {ItemId = i.Key});

            // cells is a deferred query, so Any and ToArray each enumerate ConsumableItems again.
            View.SetEmptyTextVisible(!cells.Any());

            cellController.Reset(cells.ToArray(), CreateItemCellView, CellTransition.Scale);
        }

        private CellView CreateItemCellView(CellContext ctx)
        {
            var cv = vFactory.CreateConsumableItemCellView(View.GridContent, inventoryCache.GetConsumableItem(ctx.ItemId));
            cv.SetupInput(ctx.Index, OnCellClick);
            return cv;
        }

        private void OnCellClick(CellView cv)
        {
            // cv.Index was set from ctx.Index in CreateItemCellView, so it indexes the array that
            // was passed to Reset.
            var itemId = cellController.AllCells()[cv.Index].ItemId;

            vcFactory.CreateSellPopupViewController(itemId)
                .PresentOver(this);
        }
    }
}
