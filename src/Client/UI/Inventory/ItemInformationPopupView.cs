/*
 * Popup view showing one item's image, title and description, with close and sell buttons. Setup
 * stores both callbacks for OnClose and OnSell and sets the sell label from the "sell"
 * localization key.
 */
using System;
using BRIBEVEL.Kart.Client.UI.Framework;
using BRIBEVEL.Kart.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace BRIBEVEL.Kart.Client.UI.Inventory {
    public class ItemInformationPopupView : AnimatedViewUi {
        [Header("Static Text"), SerializeField] private Text title;
        [SerializeField] private Text description;
        [SerializeField] private Text sellLabel;
        [Header("Others"), SerializeField] private Image item;
        /// <summary>
        /// Both callbacks are null until Setup runs, and the handlers ignore a null callback.
        /// </summary>
        private Action closeAction;
        private Action sellAction;

        public void Setup(Action closeAction, Action sellAction, Sprite sprite, string title, string description) {
            this.closeAction = closeAction;
            this.sellAction = sellAction;
            item.sprite = sprite;
            this.title.text = title;
            this.description.text = description;
            sellLabel.text = Localization.Get("sell");
        }

        public void OnClose() {
            closeAction?.Invoke();
        }

        public void OnSell() {
            sellAction?.Invoke();
        }
    }
}
