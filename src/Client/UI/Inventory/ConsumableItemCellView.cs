/*
 * Fills one inventory grid cell for a consumable item with its sprite, name, an "amount / max"
 * counter and a description, and marks the item as full once its amount has reached the maximum.
 * Selection is shown only by swapping the background between two colors.
 */
using BRIBEVEL.Kart.Client.UI.Common;
using UnityEngine;
using UnityEngine.UI;

namespace BRIBEVEL.Kart.Client.UI.Inventory
{
    public class ConsumableItemCellView : CellView
    {
        [SerializeField] private Image mainItem;
        [SerializeField] private Text itemName;
        [SerializeField] private Image background;
        [SerializeField] private Image amountBg;
        [SerializeField] private Text amountLabel;
        [SerializeField] private GameObject maximumCapacityPanel;
        [SerializeField] private Text descriptionLabel;
        [SerializeField] private Color selectedColor = Color.HSVToRGB(39f / 255f, 33f / 255f, 100f / 255f);
        [SerializeField] private Color normalColor = Color.white;
        [SerializeField] private Color amountBgColor;
        [SerializeField] private Color amountFullBgColor;

        #region UI lifecycle

        /// <summary>
        /// Sets up the cell with the corresponding item name and amount
        /// </summary>
        /// <param name="item">The name of the item</param>
        /// <param name="amount">The amount of items the player has</param>
        public void Setup(Sprite mainSprite, string item, int amount, int maxAmount, string description)
        {
            mainItem.sprite = mainSprite;
            itemName.text = item;
            amountLabel.text = $"{amount} / {maxAmount}";
            descriptionLabel.text = description;
            // Full means amount >= maxAmount. With a maximum of 5, amounts of 5 and 6 both show
            // the panel and the full counter color, while 4 shows neither. The panel and the
            // counter color always agree.
            maximumCapacityPanel.SetActive(amount >= maxAmount);
            amountBg.color = amount >= maxAmount ? amountFullBgColor : amountBgColor;
        }

        public void SetSelected(bool isSelected)
        {
            background.color = isSelected ? selectedColor : normalColor;
        }

        #endregion
    }
}
