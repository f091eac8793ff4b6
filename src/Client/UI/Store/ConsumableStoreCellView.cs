/*
 * Store cell for a consumable that shows its sprite, title, description and cost; Setup sets only
 * those four and leaves the currency icon and button untouched.
 */
using BRIBEVEL.Kart.Client.UI.Common;
using UnityEngine;
using UnityEngine.UI;

namespace BRIBEVEL.Kart.Client.UI.Store
{
    public class ConsumableStoreCellView : CellView
    {
        [SerializeField] Text consumableTitle;
        [SerializeField] Text consumableDescription;
        [SerializeField] Image consumableImage;

        [Header("ConsumableCurrency")]
        [SerializeField] Image consumableCurrencyIcon;
        [SerializeField] Text consumableCurrencyCost;
        [SerializeField] GameObject consumableCurrencyButton;

        public void Setup(Sprite consumableSprite, string title, string description, int cost)
        {
            consumableImage.sprite = consumableSprite;
            consumableTitle.text = title;
            consumableDescription.text = description;
            // The cost is shown as a plain integer with no currency formatting.
            consumableCurrencyCost.text = cost.ToString();
        }
    }
}
