/*
 * Rank-upgrade panel that exposes its item grid and shows either the rank-upgrade cost or a
 * maxed-out label. Setup hides both; SetupUpgradeable or SetupMaxRankReached then picks one.
 */
using BRIBEVEL.Kart.Client.UI.Common;
using UnityEngine;
using UnityEngine.UI;

namespace BRIBEVEL.Kart.Client.UI.MainMenu {
    public class KartRankUpgradeView : MonoBehaviour {
        [SerializeField]
        private Text maxedOutText;

        [SerializeField]
        private ScrollableCellGrid itemGrid;

        [SerializeField]
        private Button upgradeRankButton;

        [SerializeField]
        private Text upgradeRankCost;

        public CellCollectionView CellCollection => itemGrid;

        public Transform GridContent => itemGrid.Content;

        public void Setup() {
            upgradeRankCost.gameObject.SetActive(false);
            maxedOutText.gameObject.SetActive(false);
        }

        public void SetButtonEnabled(bool enabled) {
            // Only the button graphic's color changes, white when enabled and grey otherwise. The
            // Button's interactable state is untouched.
            upgradeRankButton.targetGraphic.color = enabled ? Color.white : Color.gray;
        }

        public void SetRankUpgradeCost(int cost) {
            upgradeRankCost.text = $"{cost}";
            // A positive cost gives the enabled look; zero or less greys the button.
            SetButtonEnabled(cost > 0);
        }

        public void SetupMaxRankReached() {
            upgradeRankCost.gameObject.SetActive(false);
            maxedOutText.gameObject.SetActive(true);
        }

        public void SetupUpgradeable() {
            upgradeRankCost.gameObject.SetActive(true);
            maxedOutText.gameObject.SetActive(false);
        }
    }
}
