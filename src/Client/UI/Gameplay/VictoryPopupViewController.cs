/*
 * Presents the won rewards in the victory popup. OnPresent wires the close button, turns the
 * reward map into item amounts and builds one cell per item in relevance order. The cell
 * controller then creates each cell view with its amount and a tooltip. Close requests are ignored
 * until the view's afterPresent callback has set closeable.
 */
using System.Collections.Generic;
using System.Linq;
using BRIBEVEL.Kart.Client.Metagame;
using BRIBEVEL.Kart.Client.UI.Common;
using BRIBEVEL.Kart.Client.UI.Framework;
using UnityEngine;

namespace BRIBEVEL.Kart.Client.UI.Gameplay
{
    public class VictoryPopupViewController : CloseableViewController<VictoryPopupView>
    {
        private readonly SceneWireframe wireframe;
        private readonly ViewFactory vFactory;
        private readonly CellCollectionController cellController;
        private readonly RewardMap rewardMap;
        /// <summary>
        /// False from construction; set true only by the afterPresent callback, which the view runs
        /// during Setup.
        /// </summary>
        private bool closeable;

        public VictoryPopupViewController(GameObject viewPrefab, SceneWireframe wireframe, ViewFactory vFactory, RewardMap rewardMap) : base(viewPrefab)
        {
            this.vFactory = vFactory;
            this.wireframe = wireframe;
            this.rewardMap = rewardMap;
            cellController = new CellCollectionController(-1, null, View.CellCollection);
            closeable = false;
        }

        public override void OnPresent()
        {
            View.Setup(CustomClose, () => closeable = true);

            var rewards = rewardMap.ToItemAmountMap();
            var cells = new List<Cell>();
            // Cells carry only the item id; the amount is looked up in rewards when the view is
            // built.
            foreach (var kvp in rewards.SortByRelevanceNew())
            {
                cells.Add(new Cell { ItemId = kvp.Key });
            }

            cellController.Reset(cells.ToArray(), ctx =>
            {
                var cellView = vFactory.CreateMetagameItemCellViewWithValue(View.GridContent, ctx.ItemId, rewards[ctx.ItemId]);
                CellView.EnableTooltip(cellView, ctx, cellController, wireframe);
                return cellView;
            }
                , CellTransition.Scale
            );
        }

        public override void OnDismiss()
        {
            // No logic needed
        }

        /// <summary>
        /// Closes only when closeable, so a close press before OnPresent does nothing.
        /// </summary>
        private void CustomClose()
        {
            if (closeable)
            {
                Close();
            }
        }
    }
}
