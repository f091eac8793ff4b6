/*
 * Grid cell for a rank item, showing the owned amount against capacity and the fragment count with
 * a progress bar.
 */
using BRIBEVEL.Kart.Client.UI.Common;
using UnityEngine;
using UnityEngine.UI;

namespace BRIBEVEL.Kart.Client.UI.Inventory {
    public class RankItemCellView : CellView
    {
        [SerializeField] private Image mainItem;
        [SerializeField] private Text itemName;
        [SerializeField] private Image fragItem;
        [SerializeField] private Text fragCount;
        [SerializeField] private Image amountBg;
        [SerializeField] private Text amountLabel;
        [SerializeField] private GameObject maximumCapacityPanel;
        [SerializeField] private ProgressBar progressBar;
        [SerializeField] private Color amountBgColor;
        [SerializeField] private Color amountFullBgColor;

        public void Setup(Sprite mainSprite, Sprite fragSprite, string item, int amount, int maxAmount, int fragAmount, int fragMaxAmount)
        {
            mainItem.sprite = mainSprite;
            fragItem.sprite = fragSprite;
            itemName.text = item;
            amountLabel.text = $"{amount} / {maxAmount}";
            fragCount.text = $"{fragAmount} / {fragMaxAmount}";
            // The float cast keeps the fraction from being truncated. For example, 3 of 10
            // fragments gives 0.3, not 0. A fragMaxAmount of 0 makes the value infinite, or NaN
            // when fragAmount is also 0.
            progressBar.SetProgress((float)fragAmount / fragMaxAmount);
            // At or above capacity, the full panel shows and the background switches to the full
            // colour. For example, 5 / 5 counts as full.
            maximumCapacityPanel.SetActive(amount >= maxAmount);
            amountBg.color = amount >= maxAmount ? amountFullBgColor : amountBgColor;
        }
    }
}
