/*
 * Runs the sell popup for one item id. It reads the item and its owned amount from the inventory
 * cache and keeps amountToSell between 1 and the owned count. It rebuilds the reward grid whenever
 * the amount changes. The constructor sets up the view at once. While presented, inventory cache
 * updates re-run that setup, and dismissing stops them. Selling sends the id and amount and closes
 * without waiting for a reply.
 */
using System;
using System.Linq;
using BRIBEVEL.Kart.Client.Metagame;
using BRIBEVEL.Kart.Client.UI.Common;
using BRIBEVEL.Kart.Client.UI.Framework;
using BRIBEVEL.Kart.Utils;
using UnityEngine;

namespace BRIBEVEL.Kart.Client.UI.Inventory {
    public class SellPopupViewController : CloseableViewController<SellPopupView> {
        private readonly AssetsConfig assetsConfig;
        private readonly InventoryCache inventoryCache;
        private readonly ClientFactory clientFactory;
        private readonly ViewFactory vFactory;
        private readonly string saleItemId;
        private Item metagameItem;
        /// <summary>
        /// Starts at 1 and survives cache refreshes, because SetupView re-applies it through the
        /// clamp.
        /// </summary>
        private int amountToSell = 1;
        private readonly CellCollectionController rewardCellController;

        public SellPopupViewController(GameObject viewPrefab,
            AssetsConfig assetsConfig, InventoryCache inventoryCache,
            ClientFactory clientFactory, ViewFactory vFactory, string saleItemId) : base(viewPrefab) {
            this.assetsConfig = assetsConfig;
            this.inventoryCache = inventoryCache;
            this.clientFactory = clientFactory;
            this.vFactory = vFactory;
            this.saleItemId = saleItemId;
            // No delegate is passed, so this grid does not call back into the controller.
            rewardCellController = new CellCollectionController(-1, null, View.CellCollection);
            SetupView();
        }

        private void SetupView() {
            // Read again on every cache update, so the owned count and capacity stay current.
            metagameItem = inventoryCache.GetItem(saleItemId);
            View.Setup(Close, OnSell, OnAmountIncrease, OnAmountDecrease,
                metagameItem.Sprite,
                Localization.Get(assetsConfig.MetagameItems.GetTitleKeyForItem(metagameItem.Id)),
                inventoryCache.GetItemAmount(metagameItem.Id), metagameItem.Capacity);
            SetAmountToSell(amountToSell);
        }

        public override void OnPresent() {
            inventoryCache.CacheUpdated += OnInventoryUpdated;
        }

        public override void OnDismiss() {
            inventoryCache.CacheUpdated -= OnInventoryUpdated;
        }

        private void OnSell() {
            // No callbacks are passed here, and the popup closes right after sending.
            clientFactory.InventoryClient.SellItem(metagameItem.Id, amountToSell);
            Close();
        }

        private void OnAmountIncrease() {
            SetAmountToSell(amountToSell + 1);
        }

        private void OnAmountDecrease() {
            SetAmountToSell(amountToSell - 1);
        }

        private void SetAmountToSell(int amount) {
            // Clamp examples: owning 5, increasing from 5 asks for 6 and gets 5. Decreasing from 1
            // asks for 0 and gets 1. Owning 0 still gives 1.
            amountToSell = Math.Max(1, Math.Min(amount, inventoryCache.GetItemAmount(metagameItem.Id)));

            View.SetSaleValues(amountToSell);
            // One cell per reward item id. CreateCell sends the current amountToSell to the
            // factory along with each id.
            var cells = inventoryCache.GetItem(metagameItem.Id).SaleReward.ToItemAmountMap().Select(s => new Cell
            {
                ItemId = s.Key
            });

            rewardCellController.Reset(cells.ToArray(), CreateCell, CellTransition.Scale);
        }

        private CellView CreateCell(CellContext ctx) {
            return vFactory.CreateRewardMetagameItemCellView(View.GridContent, metagameItem, ctx.ItemId, amountToSell);
        }

        private void OnInventoryUpdated() {
            SetupView();
        }
    }
}
