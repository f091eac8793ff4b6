/*
 * Presents the finished-cup popup for the current cup, passing its localized name, stars earned
 * and the player's final position. Taps close the popup only once the view's intro sequence has
 * called back and marked it closeable.
 */
using BRIBEVEL.Kart.Client.Metagame;
using BRIBEVEL.Kart.Client.UI.Framework;
using BRIBEVEL.Kart.Client.UI.Common;
using BRIBEVEL.Kart.Utils;
using UnityEngine;

namespace BRIBEVEL.Kart.Client.UI.Gameplay
{
    public class FinishedCupPopupViewController : CloseableViewController<FinishedCupPopupView>
    {
        private readonly CellCollectionController cellController;
        private readonly CurrentCupWrapper cup;
        private readonly int playerPosition;
        /// <summary>
        /// Stays false until the view's afterPresent callback runs, about 1.25 s after Setup.
        /// </summary>
        private bool closeable;

        public FinishedCupPopupViewController (GameObject viewPrefab, CurrentCupWrapper cup, int playerPosition)
            : base(viewPrefab)
        {
            this.cup = cup;
            this.playerPosition = playerPosition;
            closeable = false;
        }

        public override void OnPresent()
        {
            View.Setup(CustomClose, () => closeable = true, Localization.Get(cup.CupId), 
                cup.CupProto.Progress.Stars, playerPosition);
        }

        public override void OnDismiss()
        {
        }

        /// <summary>
        /// Taps that arrive before the intro sequence ends are ignored instead of closing the
        /// popup.
        /// </summary>
        private void CustomClose()
        {
            if (closeable) Close();
        }
    }
}
