/*
 * Sell popup view showing the item image, its name, the owned count against capacity, the chosen
 * amount to sell, and a grid of sale rewards exposed through CellCollection and GridContent. Its
 * button handlers forward to callbacks stored by Setup. The view holds no amount state: the
 * controller computes the amount and pushes it through SetSaleValues.
 */
using System;
using BRIBEVEL.Kart.Client.UI.Common;
using BRIBEVEL.Kart.Client.UI.Framework;
using BRIBEVEL.Kart.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace BRIBEVEL.Kart.Client.UI.Inventory {
    public class SellPopupView : AnimatedViewUi {
        [Header("Static Text"), SerializeField] private Text title;
        [SerializeField] private Text itemName;
        [SerializeField] private Text sellLabel;

        [Header("Others"), SerializeField] private Text itemOwned;
        [SerializeField] private Image itemImage;
        [SerializeField] private Text saleAmount;
        [SerializeField] private Button increase;
        [SerializeField] private Button decrease;
        [SerializeField] private ScrollableCellGrid rewardGrid;
        private Action onClose;
        private Action onSell;
        private Action onAmountIncrease;
        private Action onAmountDecrease;
        /// <summary>
        /// Lets the controller build its CellCollectionController on the reward grid and parent new
        /// cell views under GridContent.
        /// </summary>
        public CellCollectionView CellCollection => rewardGrid;
        public Transform GridContent => rewardGrid.Content;

        public void Setup(Action closeAction, Action sellAction, Action amountIncreaseAction, Action amountDecreaseAction,
            Sprite itemSprite, string item, int amountOwned, int maxAmountOwned) {
            onClose = closeAction;
            onSell = sellAction;
            onAmountIncrease = amountIncreaseAction;
            onAmountDecrease = amountDecreaseAction;
            itemName.text = item;
            itemImage.sprite = itemSprite;
            SetOwnedAmount(amountOwned, maxAmountOwned);

            // Static texts are localized again on every Setup.
            title.text = Localization.Get("sell_items");
            sellLabel.text = Localization.Get("sell");
        }

        private void SetOwnedAmount(int amountOwned, int maxAmountOwned) {
            // For example, 3 owned with capacity 10 shows "3/10".
            itemOwned.text = string.Format("{0}/{1}", amountOwned, maxAmountOwned);
        }

        public void SetSaleValues(int amountToSell) {
            // Shows only the number, for example "2".
            saleAmount.text = string.Format("{0}", amountToSell);
        }

        public void OnClose() {
            onClose?.Invoke();
        }

        public void OnAmountIncrease() {
            // Each handler does nothing until Setup has stored its callback.
            onAmountIncrease?.Invoke();
        }

        public void OnAmountDecrease() {
            onAmountDecrease?.Invoke();
        }

        public void OnSell() {
            onSell?.Invoke();
        }
    }
}
