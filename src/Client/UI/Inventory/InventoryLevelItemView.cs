/*
 * Unity view for the level item list. It localizes its static labels, shows capacity and a
 * selection summary, and forwards sell and select-all clicks to the callbacks given in Setup. The
 * controller drives it through SetCapacity, SetSelection and SetEmptyTextVisible. The
 * settingSelection flag stops a toggle change made by SetSelection from being passed back as a
 * select-all request.
 */
using System;
using I2.Loc;
using BRIBEVEL.Kart.Client.UI.Common;
using UnityEngine;
using UnityEngine.UI;

namespace BRIBEVEL.Kart.Client.UI.Inventory
{
    public class InventoryLevelItemView : MonoBehaviour
    {
        [Header("Static Text")] [SerializeField]
        private Text selectAll;

        [SerializeField] private Text noSelectionText;
        [SerializeField] private Text sell;
        [SerializeField] private Text capacityText;
        [SerializeField] private Text emptyText;

        [Header("Others")] [SerializeField] private Toggle selectionToggle;
        [SerializeField] private RectTransform selectedPanel;
        [SerializeField] private Text nSelectedFor;
        [SerializeField] private Text softSelected;
        [SerializeField] private Button sellButton;
        [SerializeField] private ScrollableCellGrid itemGrid;

        /// <summary>
        /// This is true only while SetSelection runs, and OnSelectAllClick checks it to ignore
        /// toggle changes made by code.
        /// </summary>
        private bool settingSelection;

        public CellCollectionView CellCollection => itemGrid;

        public Transform GridContent => itemGrid.Content;

        public event Action SellButtonAction;
        public event Action<bool> SelectAllAction;

        public void Setup(Action sellButtonAction, Action<bool> selectAllAction)
        {
            // Setup assigns rather than adds, so it replaces any earlier subscriber and a second
            // call does not invoke handlers twice.
            SellButtonAction = sellButtonAction;
            SelectAllAction = selectAllAction;

            selectAll.text = Utils.Localization.Get("select_all");
            noSelectionText.text = Utils.Localization.Get("select_items_to_sell");
            sell.text = Utils.Localization.Get("sell");
        }

        public void SetEmptyTextVisible(bool visible)
        {
            emptyText.gameObject.SetActive(visible);
        }

        public void SetCapacity(int occupied, int maxCapacity)
        {
            // For example, occupied 12 and max 20 give "12/20" followed by the localized capacity
            // word.
            capacityText.text = $"{occupied}/{maxCapacity} {Utils.Localization.Get("capacity")}";
        }

        public void SetSelection(int amountSelected, int amountTotal, int softValue)
        {
            // Setting Toggle.isOn raises its change event at once. If OnSelectAllClick is hooked
            // to that event, the flag makes that call return early.
            settingSelection = true;
            // The toggle is on only when the selected count equals the total passed in.
            selectionToggle.isOn = amountSelected == amountTotal;

            if (amountSelected > 0)
            {
                noSelectionText.gameObject.SetActive(false);
                selectedPanel.gameObject.SetActive(true);

                nSelectedFor.text = $"{amountSelected} SELECTED FOR";
                softSelected.text = $"{softValue}";
            }
            else
            {
                selectedPanel.gameObject.SetActive(false);
                noSelectionText.gameObject.SetActive(true);
            }

            settingSelection = false;
        }

        public void OnSellClick()
        {
            SellButtonAction?.Invoke();
        }

        public void OnSelectAllClick()
        {
            if (settingSelection)
            {
                return;
            }

            // The toggle's current state is passed on, so the controller selects all when it is on
            // and clears the selection when it is off.
            SelectAllAction?.Invoke(selectionToggle.isOn);
        }
    }
}
