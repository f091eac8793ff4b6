/*
 * Hosts the victory popup's rewards grid and close button. Setup adds the caller's close handler
 * and runs afterPresent right away, and OnDestroy clears the handler.
 */
using BRIBEVEL.Kart.Client.UI.Common;
using BRIBEVEL.Kart.Client.UI.Framework;
using BRIBEVEL.Kart.Utils;
using UnityEngine;

namespace BRIBEVEL.Kart.Client.UI.Gameplay
{
    public class VictoryPopupView : AnimatedViewUi
    {
        [SerializeField]
        private ScrollableCellGrid rewardsGrid;

        public event System.Action ClosePressed;

        public CellCollectionView CellCollection => rewardsGrid;
        public Transform GridContent => rewardsGrid.Content;

        private void OnDestroy()
        {
            ClosePressed = null;
        }

        public void Setup(System.Action closePressed, System.Action afterPresent)
        {
            // Added with +=, so calling Setup twice makes one click run both handlers.
            ClosePressed += closePressed;
            afterPresent?.Invoke();
        }

        public void OnCloseButton()
        {
            ClosePressed?.Invoke();
        }
    }
}
