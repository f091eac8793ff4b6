/*
 * Popup view for a single offer. It wraps an OfferCellView, holds the purchase and close callbacks
 * supplied by its controller, and switches between three layouts: discounted price, plain store
 * price and purchase successful. Setup must run before the click handlers have callbacks to call.
 * SetupDiscount or SetupIap then adjusts the price area. Update re-aligns the reward grid to its
 * child count every frame.
 */
using System;
using BRIBEVEL.Kart.Client.Metagame;
using BRIBEVEL.Kart.Client.UI.Framework;
using UnityEngine;
using UnityEngine.UI;

namespace BRIBEVEL.Kart.Client.UI.Store
{
    public class OfferPopupView : AnimatedViewUi
    {
        [SerializeField]
        private OfferCellView offerCellView = default;

        [SerializeField]
        private Text purchaseSuccessfulText = default;

        [SerializeField]
        private Text slashedPriceLabel = default;

        [SerializeField]
        private GridLayoutGroup itemsScrollContent = default;

        [SerializeField]
        private Text mainDiscountPercentageLabel = default;

        [SerializeField]
        private Text badgeDiscountPercentageLabel = default;

        [SerializeField]
        private GameObject offerGlow;

        [SerializeField]
        private GameObject discountBadge;

        [SerializeField]
        private GameObject buyItNow;

        [SerializeField]
        private GameObject kartRt;

        [SerializeField]
        private GameObject kartShadow;
        
        [SerializeField]
        private GameObject priceIcon;

        [SerializeField]
        private GameObject closeBtn;
        
        /// <summary>
        /// Stored by Setup and invoked by OnPurchaseClick and OnClose.
        /// </summary>
        private Action onOfferClick;
        private Action onClose;

        public void Setup(AssetsConfig config, string title, string price, RewardMap rewards
            , Action offerClickAction, Action closeAction, string offerSpriteId = null, string priceSpriteId = null, DateTime offerEndDate = default(DateTime))
        {
            // Item descriptions are not requested, so the cell shows reward icons only.
            offerCellView.SetupOffer(config, title, price, rewards, offerSpriteId, priceSpriteId, offerEndDate);
            onOfferClick = offerClickAction;
            onClose = closeAction;
        }

        public void ShowPurchaseSuccessful()
        {
            // Only the success text and the close button stay visible. The offer content, glow,
            // badge, buy button and kart display are hidden.
            purchaseSuccessfulText.gameObject.SetActive(true);
            closeBtn.SetActive(true);
            offerCellView.gameObject.SetActive(false);
            offerGlow.SetActive(false);
            discountBadge.SetActive(false);
            buyItNow.SetActive(false);
            kartRt.SetActive(false);
            kartShadow.SetActive(false);
        }
        
        private void SetContentAlignment(TextAnchor anchor)
        {
            itemsScrollContent.childAlignment = anchor;
        }

        public void SetupDiscount(int discountPercentage, int correctPrice)
        {
            // Rebuilds a pre-discount price from the actual price. For example, 40 at 60% off
            // gives ceil(40 × 100 / 40) = 100, and 50 at 70% off gives ceil(166.67) = 167.
            int slasedPrice = Mathf.CeilToInt(correctPrice * 100f / (100 - discountPercentage));
            slashedPriceLabel.text = string.Format("{0}", slasedPrice);
            mainDiscountPercentageLabel.text = string.Format("{0}% OFF", discountPercentage);
            badgeDiscountPercentageLabel.text = string.Format("{0}%", discountPercentage);
        }

        public void SetupIap()
        {
            // Hides every discount element and the price icon, leaving only the price text from
            // Setup.
            discountBadge.SetActive(false);
            mainDiscountPercentageLabel.gameObject.SetActive(false);
            slashedPriceLabel.gameObject.SetActive(false);
            priceIcon.SetActive(false);
        }

        public void OnPurchaseClick()
        {
            // Null-conditional, so a click before Setup does nothing.
            onOfferClick?.Invoke();
        }

        public void OnClose()
        {
            onClose?.Invoke();
        }

        private void Update()
        {
            // Five or more reward items are left-aligned and four or fewer are centered. The check
            // repeats every frame, so items added after Setup are covered.
            SetContentAlignment(itemsScrollContent.transform.childCount > 4 ? TextAnchor.MiddleLeft : TextAnchor.MiddleCenter);
        } 
    }
}
