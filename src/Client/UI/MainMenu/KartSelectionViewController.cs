/*
 * Builds the kart selection grid. Owned karts come first, in the order KartCache.SortByBest gives,
 * followed by configured karts the player lacks. Each time the screen is presented, the cell list
 * is rebuilt and handed to a CellCollectionController, which calls back into
 * CreateKartSelectionCellView to build each cell. Owned cells open the upgrade screen for their
 * kart; the rest are locked and open the kart shop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BRIBEVEL.Kart.Client.Metagame;
using BRIBEVEL.Kart.Client.UI.Common;
using BRIBEVEL.Kart.Client.UI.Framework;
using BRIBEVEL.Kart.Client.UI.GameModes;

namespace BRIBEVEL.Kart.Client.UI.MainMenu {
    public class KartSelectionViewController : RootViewController<KartSelectionView> {
        private readonly ViewFactory vFactory;
        private readonly ViewControllerFactory vcFactory;
        private readonly KartCache kartCache;
        private readonly KartConfig kartConfig;
        private readonly CellCollectionController cellController;

        public KartSelectionViewController(UnityEngine.GameObject viewPrefab, SceneWireframe wireframe,
            ViewFactory vFactory, ViewControllerFactory vcFactory, KartCache kartCache,
            KartConfig kartConfig) : base(viewPrefab, wireframe) {
            this.vFactory = vFactory;
            this.vcFactory = vcFactory;
            this.kartCache = kartCache;
            this.kartConfig = kartConfig;
            // View is read here, so it must already be available once the base constructor
            // returns.
            cellController = new CellCollectionController(-1, null, View.CellCollection);
        }

        /// <summary>
        /// Cells are rebuilt on every presentation so that ownership changes since the last visit
        /// show up before the scale animation runs.
        /// </summary>
        public override void OnPresent() {
            UpdateCells();
            cellController.PerformAnimation(CellTransition.Scale);
        }

        public override void OnDismiss() {}

        public override void OnApplicationFocus(bool focus) {}

        public override void OnApplicationPause(bool pause) {}

        private void UpdateCells() {
            var cells = kartCache.SortByBest(kartCache.KartIds)
                .Select(k => new Cell {ItemId = k}).ToList();
            // Unowned karts follow in reverse config order; owned kart keys are filtered out so no
            // kart shows twice.
            cells.AddRange(kartConfig.KartKeys.Reverse().Where(kartKey => !kartCache.KartKeyTs.Contains(kartKey))
                .Select(kartKey => new Cell {ItemId = kartKey}));
            
            cellController.Reset(cells.ToArray(), CreateKartSelectionCellView, CellTransition.Scale);
        }


        private CellView CreateKartSelectionCellView(CellContext ctx) {
            // Ownership decides where the kart comes from: owned karts come from the cache, and
            // the others are built by the factory only for display.
            var realKart = kartCache.KartIds.Contains(ctx.ItemId);
            var kart = realKart ? kartCache.GetKart(ctx.ItemId) : kartCache.KartFactory.Create(ctx.ItemId);

            var cellView = vFactory.CreateKartSelectionCellView(View.GridContent, kart,
                Wireframe.MetagameUtils.IsBestKart(kart) && Wireframe.MetagameUtils.CanUpgradeBestKart(),
                realKart && Wireframe.MetagameUtils.CanUpgradeKart(kart), kart.IsOnCooldown);

            if (realKart) {
                cellView.SetupInput(ctx.Index, cv => {
                    // The item id is looked up by the cell's index when the cell is clicked, not
                    // captured when the cell is built.
                    var cell = cellController.AllCells()[cv.Index]; 
                    var kartId = cell.ItemId;
                    Wireframe.PresentUpgrade(kartId);
                });
            }
            else {
                cellView.SetupInput(ctx.Index, cv => {
                    var cell = cellController.AllCells()[cv.Index]; 
                    var kartId = cell.ItemId;
                    Wireframe.PresentKartShop();
                });
                cellView.Lock();
            }

            return cellView;
        }
    }
}
