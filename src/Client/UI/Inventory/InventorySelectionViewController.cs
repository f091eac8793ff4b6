/*
 * Tab menu for the inventory: it wires the selection view's four buttons to the wireframe, which
 * presents the level, rank, consumable or stash screen. Unlike the other inventory controllers, it
 * sets up its view once in the constructor rather than on each present. The inventory cache
 * subscription calls a handler with an empty body.
 */
using BRIBEVEL.Kart.Client.Metagame;
using BRIBEVEL.Kart.Client.UI.Framework;
using UnityEngine;

namespace BRIBEVEL.Kart.Client.UI.Inventory
{
    public class InventorySelectionViewController : RootViewController<InventorySelectionView>
    {
        private readonly InventoryCache inventoryCache;

        public InventorySelectionViewController(GameObject viewPrefab, SceneWireframe wireframe,
            InventoryCache inventoryCache)
            : base(viewPrefab, wireframe)
        {
            this.inventoryCache = inventoryCache;

            // Because this runs in the constructor, the callbacks are bound once per controller
            // instance.
            SetupView();
        }

        private void SetupView()
        {
            View.Setup(OnLevelTab, OnRankTab, OnMiscTab, OnStash);
        }

        public override void OnPresent()
        {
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
        }

        private void OnLevelTab()
        {
            Wireframe.PresentInventoryLevel();
        }

        private void OnRankTab()
        {
            Wireframe.PresentInventoryRank();
        }

        private void OnMiscTab()
        {
            // The consumable screen is reached through the callback named OnMiscTab.
            Wireframe.PresentInventoryConsumable();
        }

        private void OnStash()
        {
            Wireframe.PresentStash();
        }
    }
}
