/*
 * Popup showing one purchasable gacha offer: Setup fills the title, price, description, image and
 * frame tint and keeps the buy and close callbacks, which the two click handlers invoke when they
 * are set.
 */
using System;
using BRIBEVEL.Kart;
using BRIBEVEL.Kart.Client.UI.Framework;
using BRIBEVEL.Kart.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace BRIBEVEL.Kart.Client.UI.Offer.Source
{
    public class SoftOfferPopupView : AnimatedViewUi
    {
        [SerializeField] private TextMeshProUGUI titleText;
        [SerializeField] private Text descriptionText;
        [SerializeField] private Text priceText;
        [SerializeField] private Image gachaImage;
        [SerializeField] private Image frame;
        
        private Action onBuyGachaClick;
        private Action onClose;

        public void Setup(string title, int price, string description, Sprite gacha, Color color, Action onBuyGacha, Action closeAction)
        {
            titleText.text = title;
            // The price is shown as a plain integer, with no currency symbol or grouping added
            // here.
            priceText.text = price.ToString();
            descriptionText.text = description;
            onBuyGachaClick = onBuyGacha;
            onClose = closeAction;
            gachaImage.sprite = gacha;
            frame.color = color;
        }

        public void OnPurchaseClick()
        {
            // Nothing happens if Setup has not been called yet, since the callback is still null.
            onBuyGachaClick?.Invoke();
        }

        public void OnClose()
        {
            onClose?.Invoke();
        }
    }
}
