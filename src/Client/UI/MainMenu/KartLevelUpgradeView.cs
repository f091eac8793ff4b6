/*
 * Level-upgrade panel. It exposes its item grid and level-up button, shows either the upgrade cost
 * or a maxed-out label, and shows a no-items message. It forwards the auto-select toggle and the
 * race button through public Action fields assigned from outside.
 */
using System;
using BRIBEVEL.Kart.Client.UI.Common;
using BRIBEVEL.Kart.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace BRIBEVEL.Kart.Client.UI.MainMenu {
    public class KartLevelUpgradeView : MonoBehaviour {
        [Header("Static Text")]
        [SerializeField]
        private Text noItems;

        [SerializeField]
        private Text maxedOut;

        [Header("Others")]
        [SerializeField]
        private ScrollableCellGrid itemGrid;

        [SerializeField]
        private Button upgradeLevelButton;

        [SerializeField]
        private Text upgradeLevelCost;

        [SerializeField]
        private Toggle toggleAutoSelect;

        public CellCollectionView CellCollection => itemGrid;

        public Transform GridContent => itemGrid.Content;

        /// <summary>
        /// These are plain public delegate fields rather than events, so outside code assigns them
        /// directly. Each invocation is skipped while the field is null.
        /// </summary>
        public Action<bool> AutoSelectAction;

        public Action RaceButtonAction;

        public Toggle ToggleAutoSelect => toggleAutoSelect;

        public RectTransform LevelUpButton => upgradeLevelButton.GetComponent<RectTransform>();

        private void OnDestroy() {
            AutoSelectAction = null;
        }

        public void Setup() {
            maxedOut.text = Localization.Get("maxed_out");
            // The two localized lines are joined with a newline into one message.
            noItems.text = Localization.Get("dont_have_items") + "\n" + Localization.Get("race_for_prizes");
        }

        public void SetLevelUpgradeCost(int cost) {
            upgradeLevelCost.text = $"{cost}";

            // A cost of zero or less only greys the button graphic. The Button's interactable
            // state is not changed here.
            upgradeLevelButton.targetGraphic.color = cost > 0 ? Color.white : Color.gray;
        }

        public void SetEmptyItemsTextVisible(bool visible) {
            noItems.gameObject.SetActive(visible);
        }

        public void SetMaxedOut(bool maxedOut) {
            // The cost text and the maxed-out label are mutually exclusive: exactly one of them is
            // active after this call.
            upgradeLevelCost.gameObject.SetActive(!maxedOut);
            this.maxedOut.gameObject.SetActive(maxedOut);
        }

        public void OnToggleAutoSelect() {
            AutoSelectAction?.Invoke(toggleAutoSelect.isOn);
        }

        public void OnRaceButtonClick() {
            RaceButtonAction?.Invoke();
        }
    }
}
