/*
 * Shows rank items in a grid and opens a sale popup for a tapped item. It subscribes only to the
 * inventory cache on present, runs the handler once, and unsubscribes on dismiss. Each update
 * rebuilds one cell for each rank item id that has a positive amount or, read as a RankItem, has
 * collected bits. A click maps the cell index to an item id and opens the popup only when the
 * cache holds one unit of it.
 */
using System.Linq;
using BRIBEVEL.Kart.Client.Metagame;
using BRIBEVEL.Kart.Client.UI.Common;
using BRIBEVEL.Kart.Client.UI.Framework;
using UnityEngine;

namespace BRIBEVEL.Kart.Client.UI.Inventory
{
    public class InventoryRankItemViewController : RootViewController<InventoryRankItemView>
    {
        private readonly InventoryCache inventoryCache;

        private readonly ViewFactory vFactory;

        private readonly ViewControllerFactory vcFactory;

        private CellCollectionController cellController;

        public InventoryRankItemViewController(GameObject viewPrefab, SceneWireframe wireframe, ViewFactory vFactory,
            ViewControllerFactory vcFactory, InventoryCache inventoryCache) : base(viewPrefab, wireframe)
        {
            this.vFactory = vFactory;
            this.vcFactory = vcFactory;
            this.inventoryCache = inventoryCache;
        }

        private void SetupView()
        {
            View.Setup();
            // No delegate is passed here, and taps are handled by OnCellClick instead.
            cellController = new CellCollectionController(-1, null, View.CellCollection);
        }

        public override void OnPresent()
        {
            SetupView();

            inventoryCache.CacheUpdated += InventoryCacheUpdated;
            InventoryCacheUpdated();
        }

        public override void OnDismiss()
        {
            inventoryCache.CacheUpdated -= InventoryCacheUpdated;
        }

        public override void OnApplicationFocus(bool focus)
        {
        }

        public override void OnApplicationPause(bool pause)
        {
        }

        private void InventoryCacheUpdated()
        {
            UpdateCells();
        }

        private void UpdateCells()
        {
            Cell[] cells = inventoryCache.RankItems
                .Where(i => i.Value.Amount > 0 || ((RankItem)i.Value).CurrentBits > 0)
                .Select(k => new Cell {ItemId = k.Key})
                .ToArray();
            View.SetEmptyTextVisible(cells.Length == 0);

            cellController.Reset(cells, CreateRankCellView, CellTransition.Scale);
        }

        private CellView CreateRankCellView(CellContext ctx)
        {
            RankItemCellView cv = vFactory.CreateRankItemCellView(View.GridContent, inventoryCache.GetRankItem(ctx.ItemId));
            cv.SetupInput(ctx.Index, OnCellClick);
            return cv;
        }

        private void OnCellClick(CellView cv)
        {
            var itemId = cellController.AllCells()[cv.Index].ItemId;

            // Only one unit is checked, so a cell shown just for its bits does not open the popup.
            var itemMap = new ItemAmountMap {[itemId] = 1};

            if (!inventoryCache.HasItems(itemMap))
            {
                return;
            }

            vcFactory.CreateSellPopupViewController(itemId)
                .PresentOver(this);
        }
    }
}
