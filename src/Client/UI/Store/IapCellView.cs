using System.Linq;
using BRIBEVEL.Kart.Client.Metagame;
using BRIBEVEL.Kart.Client.UI.Common;
using BRIBEVEL.Kart.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace BRIBEVEL.Kart.Client.UI.Store
{
    public class IapCellView : CellView
    {
        [SerializeField]
        private Text title;
        [SerializeField]
        private Image image;
        [SerializeField]
        private Text price;
        [SerializeField]
        private Text amount;
        [SerializeField]
        private Image glow;
        [SerializeField]
        private Color goldGlowColor;
        [SerializeField]
        private Color greenGlowColor;

        private IapItem iap;

        /// <summary>
        /// Setup the content of the cell.
        /// </summary>
        /// <param name="item">The item to be displayed inside the cell.</param>
        /// <param name="iapSprite">Art to represent the item inside the cell.</param>
        public virtual void Setup(IapItem item, Sprite iapSprite)
        {
            // Only the first reward entry is shown, so a pack with several rewards displays just
            // one of them.
            var amount = item.Rewards.ToItemAmountMap().First().Value;
            var id = item.Rewards.ToItemAmountMap().First().Key;

            iap = item;

            image.sprite = iapSprite;
            price.text = iap.GetPrice();
            this.amount.text = string.Format("{0}x", amount);
            // A named product keeps its name; otherwise the title is built from amount and reward,
            // e.g. "100x" followed by the localized reward id.
            title.text = iap.Name ?? string.Format("{0}x {1}", amount, Localization.Get(id));
            if (glow != null) // Change glow color depending based on currency and setting
            {
                // Green when the product id contains "hard", gold otherwise; the glow is optional
                // in the prefab.
                glow.color = iap.Id.Contains("hard") ? greenGlowColor : goldGlowColor;
            }
        }
    }
}
