/*
 * Sets up one item cell: the item sprite, and either a value panel (an "x3" label with an optional
 * icon) or an amount panel ("3 / 10"), plus tier stars, tint, selection and clickability. Each
 * setup method resets which panels are visible, so call one of them before ShowValuePanel,
 * SetValue or SetBgColor.
 */
using BRIBEVEL.Kart.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace BRIBEVEL.Kart.Client.UI.Common
{
    public class MetagameItemCellView : CellView
    {
        [SerializeField]
        private CanvasGroup canvasGroup;
        [SerializeField]
        private Image selectedFeedback;
        [SerializeField]
        private Image item;
        [SerializeField]
        private Image cellViewPanel;
        [SerializeField]
        private Image amountPanel;
        [SerializeField]
        private Text amountLabel;
        [SerializeField]
        private Image valuePanel;
        [SerializeField]
        private Image valueIcon;
        [SerializeField]
        private Text valueLabel;
        [SerializeField]
        private Text descriptionLabel;
        [SerializeField]
        private GameObject[] tierStars;

        /// <summary>
        /// Shows the value panel and hides the amount panel and value icon; SetValue also hides the
        /// icon, so anything that needs the icon must turn it on afterwards.
        /// </summary>
        public void SetupWithValue(Sprite itemSprite, int value, Color viewColor)
        {
            item.sprite = itemSprite;

            amountPanel.gameObject.SetActive(false);
            valuePanel.gameObject.SetActive(true);
            valueIcon.gameObject.SetActive(false);

            SetValue(value);
            SetBgColor(viewColor);
        }

        public void SetupWithValueIcon(Sprite itemSprite, int value, Sprite valueSprite, Color viewColor)
        {
            // This must run first because it turns the icon off, and only the next lines turn it
            // back on when a sprite is given.
            SetupWithValue(itemSprite, value, viewColor);

            valueIcon.sprite = valueSprite;
            valueIcon.gameObject.SetActive(valueSprite != null);
        }

        public void SetupWithAmountAndMax(Sprite sprite, int amount, int maxAmount)
        {
            item.sprite = sprite;

            valuePanel.gameObject.SetActive(false);
            amountPanel.gameObject.SetActive(true);
            amountLabel.text = $"{amount} / {maxAmount}";
        }

        public void ShowValuePanel(bool showPanel)
        {
            valuePanel.gameObject.SetActive(showPanel);
        }

        public void SetupWithSprite(Sprite itemSprite)
        {
            item.sprite = itemSprite;
        }

        public void SetupWithTier(int tier)
        {
            // Shows the first tier stars and hides the rest: with five stars, tier 2 shows stars 0
            // and 1. Zero or a negative tier hides all of them, and a tier above the star count
            // shows all.
            for (int i = 0; i < tierStars.Length; i++)
            {
                tierStars[i].SetActive(i < tier);
            }
        }

        public void SetBgColor(Color color)
        {
            // White keeps the prefab's own colours. Any other colour tints the panels, and the
            // cell panel gets half alpha, so red becomes (1, 0, 0, 0.5) there.
            if (color == Color.white) return;
            cellViewPanel.color = new Color(color.r, color.g, color.b, 0.5f);
            valuePanel.color = color;
            amountPanel.color = color;
        }

        public void SetValue(int value)
        {
            valueIcon.gameObject.SetActive(false);
            valueLabel.text = $"x{value}";
        }

        public void SetValue(string value)
        {
            valueIcon.gameObject.SetActive(false);
            valueLabel.text = value;
        }

        public void SetSelected(bool selected)
        {
            selectedFeedback.gameObject.SetActive(selected);
        }

        public void SetSelectable(bool selectable)
        {
            // A cell that can't be selected is dimmed to half opacity and gets the base CellView's
            // click-blocking flag.
            canvasGroup.alpha = selectable ? 1.0f : 0.5f;
            ShouldBlockClick = !selectable;
        }

        public void ShowDescription(string description)
        {
            descriptionLabel.gameObject.SetActive(true);
            descriptionLabel.text = description;
        }
    }
}
