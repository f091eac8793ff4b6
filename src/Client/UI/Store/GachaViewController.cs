/*
 * Builds the store's gacha list and handles taps on it. Setup creates the cell controller and
 * fills it with cells that carry only gacha ids; each cell view is then built by
 * CreateGachaCellView from the latest cached GachaItem. A tap maps the cell index back to its id,
 * re-reads the item and checks CanOpen against the player's soft and hard currency. An openable
 * gacha presents the results screen, a hard-currency gacha the player cannot afford opens an IAP
 * popup, and any other refusal shows a feedback message.
 */
using System.Linq;
using BRIBEVEL.Kart.Client.Metagame;
using BRIBEVEL.Kart.Client.UI.Common;
using BRIBEVEL.Kart.Client.UI.Framework;
using UnityEngine;

namespace BRIBEVEL.Kart.Client.UI.Store
{
    public class GachaViewController : RootViewController<StoreItemsView>
    {
        private readonly ViewFactory vFactory;
        private readonly ViewControllerFactory vcFactory;
        private readonly GachaCache gachaCache;
        private readonly TutorialCache tutorialCache;
        private readonly PlayerCache playerCache;

        private CellCollectionController cellController;

        public GachaViewController(GameObject viewPrefab, SceneWireframe wireframe, Transform parent,
            ViewFactory vFactory, ViewControllerFactory vcFactory, PlayerCache playerCache, GachaCache gachaCache,
            TutorialCache tutorialCache)
            : base(viewPrefab, wireframe, parent)
        {
            this.playerCache = playerCache;
            this.gachaCache = gachaCache;
            this.tutorialCache = tutorialCache;
            this.vFactory = vFactory;
            this.vcFactory = vcFactory;

            Setup();
        }

        private void Setup()
        {
            cellController = new CellCollectionController(-1, null, View.CellCollection);
            UpdateCells();
        }

        public override void OnPresent()
        {
            cellController.PerformAnimation(CellTransition.Scale);
        }

        public override void OnDismiss()
        {
        }

        public override void OnApplicationFocus(bool focus)
        {
        }

        public override void OnApplicationPause(bool pause)
        {
        }

        private void UpdateCells()
        {
            // Timed gachas are sorted by ascending cost, then currency gachas and fragment gachas
            // are appended in the order the cache returns them.
            var gachaCells = gachaCache.GetTimedGachas()
                .OrderBy(g => g.GachaCost.Cost)
                .Select(k => new Cell {ItemId = k.Id})
                .ToArray();

            gachaCells = gachaCells.Concat(
                gachaCache.GetCurrencyGachas()
                .Select(k => new Cell { ItemId = k.Id }))
                .ToArray();
            gachaCells = gachaCells.Concat(
                gachaCache.GetFragmentGachas()
                .Select(k => new Cell { ItemId = k.Id }))
                .ToArray();

            // Toggle off the noItemLabel if there's at least one gacha in the list
            View.SetNoItemViewEnabled(!gachaCells.Any());

            // The cells only hold ids; the views are made through CreateGachaCellView.
            cellController.Reset(gachaCells, CreateGachaCellView, CellTransition.Scale);
        }

        private CellView CreateGachaCellView(CellContext ctx)
        {
            var cv = vFactory.CreateGachaCellView(View.GridContent, gachaCache.GetGachaItem(ctx.ItemId));
            // The cell index passed here is what OnCellClick uses to find the gacha id again.
            cv.SetupInput(ctx.Index, OnCellClick);
            return cv;
        }

        private void OnCellClick(CellView cv)
        {
            // The item is read fresh from the cache on each tap, so amounts, fragments and unlock
            // times reflect earlier openings.
            var gachaId = cellController.AllCells()[cv.Index].ItemId;
            var gacha = gachaCache.GetGachaItem(gachaId);
            if (!gachaCache.CanOpen(gacha, playerCache.Soft, playerCache.Hard))
            {
                if (gacha.Gacha is CurrencyGacha && gacha.Gacha.GachaCost.Currency == "hard"
                                                 && playerCache.Hard < gacha.Gacha.GachaCost.Cost)
                {
                    // The popup asks for the missing amount only: a cost of 100 hard against a
                    // balance of 30 requests 70.
                    vcFactory.CreateBuyIapPopupViewController(Wireframe, gacha.Gacha.GachaCost.Cost - playerCache.Hard,
                                                              "hard")
                        .PresentOver(Wireframe.CurrentViewController);
                }
                else
                {
                    Wireframe.GarageController.ShowFeedbackMessage("Not enough currency.");
                }
            }
            else
            {
                Wireframe.PresentGachaResults(gacha, null);
            }
        }
    }
}
