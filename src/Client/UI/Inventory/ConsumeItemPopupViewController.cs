/*
 * Runs the popup in which the player picks one consumable to use. Presenting wires the view and
 * builds one cell for each item in the given list whose amount is above zero. It also subscribes
 * to inventory cache updates so the cells are rebuilt, and selects the cell if it is the only one.
 * The consume button sends the single selected item to the inventory cache method matching its
 * type. That call receives the kart and cup ids from SetupForCupItem and Close as the callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BRIBEVEL.Kart.Client.Metagame;
using BRIBEVEL.Kart.Client.UI.Common;
using BRIBEVEL.Kart.Client.UI.Framework;
using UnityEngine;

namespace BRIBEVEL.Kart.Client.UI.Inventory
{
  
    public class ConsumeItemPopupViewController : CloseableViewController<ConsumeItemPopupView>, ICellCollectionDelegate
    {
        #region Private Members

        private readonly InventoryCache inventoryCache;
        private readonly ViewFactory vFactory;
        private readonly List<ConsumableItem> consumableItems;

        private readonly CellCollectionController itemsCellController;

        private string currentKartId;
        private string currentCupId;

        #endregion

        #region Constructor

        public ConsumeItemPopupViewController(GameObject viewPrefab,
            InventoryCache inventoryCache, ViewFactory vFactory, List<ConsumableItem> consumableItems) : base(viewPrefab)
        {
            this.inventoryCache = inventoryCache;
            this.vFactory = vFactory;
            this.consumableItems = consumableItems;
            this.itemsCellController = new CellCollectionController(-1, this, View.CellCollection);
            // Both ids stay empty unless SetupForCupItem runs before consuming. energyRefill
            // ignores them, and the team types use only the cup id.
            this.currentKartId = string.Empty;
            this.currentCupId = string.Empty;
        }

        #endregion

        #region Public Methods

        public void SetupForCupItem(string currentKartId, string currentCupId)
        {
            this.currentCupId = currentCupId;
            this.currentKartId = currentKartId;
        }

        #endregion

        #region Overriden Methods

        private void SetupView()
        {
            View.Setup(Close, OnConsumeAction);
            // Single selection keeps at most one selected cell, which OnConsumeAction reads as
            // SelectedCells[0].
            itemsCellController.SetSingleSelection(true);
            UpdateCells();
        }

        public override void OnPresent()
        {
            SetupView();
            // The handler is attached only while the popup is presented and is removed in
            // OnDismiss, so a dismissed popup does not rebuild its cells.
            inventoryCache.CacheUpdated += OnInventoryUpdated;
            // Runs after SetupView so the cells it counts already exist.
            CheckAutoSelection();
            AfterPresent?.Invoke();
        }

        public override void OnDismiss()
        {
            inventoryCache.CacheUpdated -= OnInventoryUpdated;
            AfterDismiss?.Invoke();
        }

        private void OnInventoryUpdated()
        {
            UpdateCells();
        }

        #endregion

        #region Cell Events

        bool ICellCollectionDelegate.CanSelectCell(int tag)
        {
            return true;
        }

        void ICellCollectionDelegate.OnCellsUpdated(int tag)
        {
        }

        #endregion

        #region Public events

        public event Action AfterPresent;
        public event Action AfterDismiss;

        #endregion

        #region Cell stuff

        /// <summary>
        /// Updates the cells according to the appropiate type and availability
        /// </summary>
        private void UpdateCells()
        {
            // The query is lazy and is enumerated twice below. For amounts 3, 0 and 1 it yields
            // two cells, and the empty text stays hidden.
            IEnumerable<Cell> cells = consumableItems
                .Where(i => i.Amount > 0)
                .Select(i => new Cell { ItemId = i.Id });

            View.SetEmptyTextVisible(!cells.Any());
            itemsCellController.Reset(cells.ToArray(), CreateItemCellView, CellTransition.Scale);
        }

        /// <summary>
        /// Creates the cell view
        /// </summary>
        /// <param name="ctx">The cell context</param>
        /// <returns>The cell view</returns>
        private CellView CreateItemCellView(CellContext ctx)
        {
            // The item shown is looked up by id in the inventory cache, not taken from the local
            // list.
            ConsumableItemCellView cell =
                vFactory.CreateConsumableItemSelectableCellView(View.GridContent, 
                    inventoryCache.GetConsumableItem(ctx.ItemId));

            // Clicks on the cell are passed to the cell controller together with its index.
            cell.SetupInput(ctx.Index, itemsCellController.OnCellClick);

            return cell;
        }

        #endregion

        #region UI Events

        private void OnConsumeAction()
        {
            // With nothing selected, the button does nothing and the popup stays open.
            if (itemsCellController.SelectedCells.Length == 0)
            {
                return;
            }

            ConsumableItem selectedItem =
                consumableItems.Find(c => c.Id == itemsCellController.SelectedCells[0].ItemId);
            
            ConsumableItem item =
                consumableItems.Find(c => c.Id == selectedItem.Id);

            // A type matching none of these strings also does nothing. Each handled type passes
            // Close to its cache call as the callback.
            if (item.Type == "energyRefill")
            {
                inventoryCache.ConsumeEnergyItem(selectedItem, Close);
            }
            else if (item.Type == "endurance")
            {
                inventoryCache.ConsumeEnduranceItem(selectedItem, currentKartId, currentCupId, Close);
            }
            else if (item.Type == "teamEndurance")
            {
                inventoryCache.ConsumeTeamEnduranceItem(selectedItem, currentCupId, Close);
            }
            else if (item.Type == "rebuild")
            {
                inventoryCache.ConsumeRebuildItem(selectedItem, currentKartId, currentCupId, Close);
            }
            else if (item.Type == "teamRebuild")
            {
                inventoryCache.ConsumeTeamRebuildItem(selectedItem, currentCupId, Close);
            }
        }

        /// <summary>
        /// If there is only one cell available, the view autoselects it
        /// </summary>
        private void CheckAutoSelection()
        {
            // With zero or several cells nothing is preselected; with exactly one, index 0 is
            // selected.
            if (itemsCellController.AllCells().Length != 1)
                return;
            itemsCellController.SetCellSelection(0, true);
        }

        #endregion

    }
}
