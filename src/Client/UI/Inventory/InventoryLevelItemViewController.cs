/*
 * Lists level items with one cell per unit, lets the player select several, and sells the
 * selection for soft currency. OnPresent builds the view with the OnSell and OnSelectAll
 * callbacks, subscribes to both caches and runs each handler once. Player updates refresh only the
 * capacity, since capacity depends on player level, while inventory updates refresh the capacity
 * and rebuild the cells. The cell controller holds the selection and reports changes through
 * OnCellsUpdated, which recomputes the count and soft total shown. Selling merges the selected
 * cells by item id into one request.
 */
using System.Collections.Generic;
using System.Linq;
using BRIBEVEL.Kart.Client.Metagame;
using BRIBEVEL.Kart.Client.UI.Common;
using BRIBEVEL.Kart.Client.UI.Framework;
using UnityEngine;

namespace BRIBEVEL.Kart.Client.UI.Inventory
{
    public class InventoryLevelItemViewController : RootViewController<InventoryLevelItemView>, ICellCollectionDelegate
    {
        /// <summary>
        /// The same key is used for the sale reward lookup and for the cell's sale value label, so
        /// both read one currency.
        /// </summary>
        private const string SoftCurrency = "soft";

        private readonly MetagameItemConfig itemConfig;

        private readonly ClientFactory clientFactory;

        private readonly PlayerCache playerCache;

        private readonly InventoryCache inventoryCache;

        private readonly ViewFactory vFactory;

        private CellCollectionController cellController;

        public InventoryLevelItemViewController(GameObject viewPrefab, SceneWireframe wireframe,
            PlayerCache playerCache, ViewFactory vFactory, ClientFactory clientFactory, MetagameItemConfig itemConfig,
            InventoryCache inventoryCache) : base(viewPrefab, wireframe)
        {
            this.vFactory = vFactory;
            this.clientFactory = clientFactory;
            this.itemConfig = itemConfig;
            this.playerCache = playerCache;
            this.inventoryCache = inventoryCache;
        }

        private void SetupView()
        {
            View.Setup(OnSell, OnSelectAll);
            cellController = new CellCollectionController(-1, this, View.CellCollection);
        }

        public override void OnPresent()
        {
            SetupView();

            playerCache.CacheUpdated += PlayerCacheUpdated;
            PlayerCacheUpdated();

            inventoryCache.CacheUpdated += InventoryCacheUpdated;
            InventoryCacheUpdated();
        }

        public override void OnDismiss()
        {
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
            // Every cell here can be selected.
            return true;
        }

        void ICellCollectionDelegate.OnCellsUpdated(int tag)
        {
            // For example, two cells of an item worth 50 soft and one worth 30 give a length of 3
            // and a softValue of 130.
            Cell[] selectedCells = cellController.SelectedCells;
            int softValue = selectedCells.Sum(c => itemConfig.SaleReward(c.ItemId).Currencies[SoftCurrency]);
            // The total is LevelItemsCount, not the number of cells, and the view checks its
            // select-all toggle when the two counts match.
            View.SetSelection(selectedCells.Length, inventoryCache.LevelItemsCount, softValue);
        }

        private void PlayerCacheUpdated()
        {
            UpdateCapacity();
        }

        private void InventoryCacheUpdated()
        {
            UpdateCapacity();
            UpdateCells();
        }

        private void UpdateCells()
        {
            var cells = new List<Cell>();
            // Each unit gets its own cell with the same ItemId, so an item with Amount 3 gives
            // three cells that can be selected separately. An amount of 0 or less adds none.
            foreach (KeyValuePair<string, Item> levelItem in inventoryCache.LevelItems)
            {
                for (var i = 0; i < levelItem.Value.Amount; i++)
                {
                    cells.Add(new Cell {ItemId = levelItem.Key});
                }
            }

            cellController.Reset(cells.ToArray(), CreateLevelCellView, CellTransition.Scale);
        }

        private void OnSell()
        {
            Cell[] lCellsSelected = cellController.SelectedCells;
            // Nothing is sent when no cell is selected.
            if (lCellsSelected.Length == 0)
            {
                return;
            }

            // Through Increase, selected cells that share an id are merged into one map entry.
            var itemAmountMap = new ItemAmountMap();
            foreach (Cell cell in lCellsSelected)
            {
                itemAmountMap.Increase(cell.ItemId);
            }

            // The cells are not changed here; they are rebuilt only by InventoryCacheUpdated.
            clientFactory.InventoryClient.SellItems(itemAmountMap);
        }

        private void OnSelectAll(bool selection)
        {
            cellController.ApplySelectionToAll(selection);
        }

        private void UpdateCapacity()
        {
            // Capacity depends on the player's level, which is why PlayerCacheUpdated also calls
            // this.
            View.SetCapacity(inventoryCache.LevelItemsCount, itemConfig.GetLevelItemsCapacity(playerCache.Level));
            View.SetEmptyTextVisible(inventoryCache.LevelItemsCount <= 0);
        }

        private CellView CreateLevelCellView(CellContext ctx)
        {
            Item item = inventoryCache.GetItem(ctx.ItemId);

            MetagameItemCellView cv = vFactory.CreateMetagameItemCellViewWithSaleValue(View.GridContent, item, SoftCurrency);
            // Here taps go straight to the cell controller, which handles selection, unlike the
            // other inventory screens, which route taps to their own handler.
            cv.SetupInput(ctx.Index, cellController.OnCellClick);
            return cv;
        }
    }
}
