/*
 * Renders one offer cell: a title, a price, optional offer and price sprites, and a row of reward
 * item views built from a prefab. SetupOffer fills all of this once and stores the end date.
 * Update then re-evaluates the countdown every frame. With no end date it hides the timer panel;
 * otherwise it rewrites the remaining-time label.
 */
using System;
using BRIBEVEL.Kart.Client.Metagame;
using BRIBEVEL.Kart.Client.UI.Common;
using BRIBEVEL.Kart.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace BRIBEVEL.Kart.Client.UI.Store
{
    public class OfferCellView : CellView
    {
        [SerializeField]
        private Text titleLabel = default;

        [SerializeField]
        private Text priceLabel = default;

        [SerializeField]
        private Text offerEndDateLabel = default;        

        [SerializeField]
        private Image offerImage = default;

        [SerializeField]
        private Image priceImage = default;

        [SerializeField]
        private GameObject offerEndDatePanel = default;

        [SerializeField] 
        private GameObject itemsPanel = default;

        [SerializeField]
        private GameObject itemPrefab = default;

        /// <summary>
        /// The default value means the offer has no time limit.
        /// </summary>
        private DateTime endDate;

        public void SetupOffer(AssetsConfig config, string title, string price, RewardMap rewards
            , string offerSpriteId = null, string priceSpriteId = null, DateTime offerEndDate = default(DateTime), bool showItemsDescription = false)
        {
            endDate = offerEndDate;
            // A null title falls back to the localized generic offer label.
            titleLabel.text = title ?? Localization.Get("Offer");
            priceLabel.text = price;
            SetupSprites(config, offerSpriteId, priceSpriteId);
            SetupRewards(config, rewards, showItemsDescription);
        }

        public void HidePriceIcon()
        {
            priceImage.gameObject.SetActive(false);
        }

        private void SetupRewards(AssetsConfig assetsConfig, RewardMap rewards, bool showDesc = false)
        {
            // Creates one item view per reward entry, in the order SortByRelevanceNew returns.
            // Views are appended to the panel and never cleared here, so each call adds to what
            // the panel already holds.
            foreach (var value in rewards.ToItemAmountMap().SortByRelevanceNew())
            {
                // Passing false keeps the prefab's local layout relative to the panel instead of
                // its world position.
                var item = Instantiate(itemPrefab, itemsPanel.transform, false)
                    .GetComponent<MetagameItemCellView>();
                item.SetupWithValue(assetsConfig.MetagameItems.GetItemSprite(value.Key), value.Value, assetsConfig.MetagameItems.GetViewColor(value.Key));
                if (showDesc)
                {
                    // For example, an amount of 3 yields the localized name of the key followed by
                    // "x3".
                    item.ShowDescription($"{Localization.Get(value.Key)} x{value.Value}");
                }
            }
        }

        private void SetupSprites(AssetsConfig assetsConfig, string spriteId, string priceSpriteId)
        {
            if (spriteId != null)
            {
                // If the lookup returns null, the image keeps the sprite already assigned in the
                // prefab.
                offerImage.sprite = assetsConfig.MetagameItems.TryGetItemSprite(spriteId, "00_shop_default") ?? offerImage.sprite;
            }

            if (priceSpriteId != null)
            {
                // Assigned unconditionally, so a null lookup clears the price sprite.
                priceImage.sprite = assetsConfig.MetagameItems.TryGetItemSprite(priceSpriteId, "00_shop_default");
            }
        }

        private void SetupTimedOffer()
        {
            // default(DateTime) is what SetupOffer stores when the caller passes no end date.
            if (endDate == default(DateTime))
            {
                offerEndDatePanel.SetActive(false);
                return;
            }

            offerEndDatePanel.SetActive(true);
            // Remaining time is measured against AppDateTime.UtcNow.
            var timeLeft = endDate.Subtract(AppDateTime.UtcNow);
            if (timeLeft.Milliseconds < 0)
            {
                gameObject.SetActive(false);
            }

            offerEndDateLabel.text = "Ends in " + timeLeft.ToAbbreviatedString(4);
        }

        /// <summary>
        /// Runs every frame, so the countdown text stays current without a separate timer.
        /// </summary>
        void Update()
        {
            SetupTimedOffer();
        }
    }
}
