/*
 * Controller for the item information popup. It wires the view's close button to the inherited
 * Close and its sell button to the action given at construction.
 */
using System;
using BRIBEVEL.Kart.Client.UI.Framework;
using UnityEngine;

namespace BRIBEVEL.Kart.Client.UI.Inventory {
    public class ItemInformationPopupViewController : CloseableViewController<ItemInformationPopupView> {
        private readonly Action onSell;

        public ItemInformationPopupViewController(GameObject viewPrefab, Action onSellAction) : base(viewPrefab) {
            onSell = onSellAction;
        }

        public void Setup(Sprite sprite, string title, string description) {
            // Until Setup runs, the view holds no callbacks, so its buttons do nothing.
            View.Setup(Close, OnSell, sprite, title, description);
        }

        public override void OnPresent() {
        }

        public override void OnDismiss() {
        }

        private void OnSell() {
            onSell?.Invoke();
        }
    }
}
