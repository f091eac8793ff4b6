/*
 * Cell for one ranked cup showing its label, a selection glow, a badge count and a countdown to an
 * end time. Setup stores the id and click handler and resets the look through SetupCurrent. A
 * click raises the handler with the stored id. Once SetupEndTime sets a date, the countdown
 * refreshes every frame, while the default date keeps the time panel hidden.
 */
using System;
using BRIBEVEL.Kart.Client.UI.Common;
using BRIBEVEL.Kart.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace BRIBEVEL.Kart.Client.UI.GameModes
{
    public class RankedCupCellView : CellView
    {
        [SerializeField] private RectTransform baseCompleted;
        [SerializeField] private RectTransform baseNormal;
        [SerializeField] private RectTransform iconLock;
        [SerializeField] private RectTransform lightOverlay;
        [SerializeField] private Text labelCompleted;
        [SerializeField] private Text labelNormal;
        [SerializeField] private RectTransform timePanel;
        [SerializeField] private Text timeText;
        [SerializeField] private Image selectedGlow;
        [SerializeField] private BadgeView badgeView;

        public string Id { get; set; }
        public event Action<string> OnCellClickAction;

        private DateTime endDate;

        /// <summary>
        /// Drops every click handler when the cell is destroyed.
        /// </summary>
        private void OnDestroy()
        {
            OnCellClickAction = null;
        }

        public void Setup(string id, string txt, Action<string> click)
        {
            Id = id;
            // Handlers accumulate across Setup calls, and each one receives the cell id on click.
            OnCellClickAction += click;
            labelCompleted.text = txt;
            labelNormal.text = txt;
            SetupCurrent();
        }

        #region UI Callbacks

        public void OnCellClick()
        {
            OnCellClickAction?.Invoke(Id);
        }

        #endregion

        /// <summary>
        /// Active shows the completed base and hides the normal one.
        /// </summary>
        public void SetupActive(bool active)
        {
            baseNormal.gameObject.SetActive(!active);
            baseCompleted.gameObject.SetActive(active);
        }

        /// <summary>
        /// Resets the cell to its normal, unlocked look with the light overlay on.
        /// </summary>
        public void SetupCurrent()
        {
            baseNormal.gameObject.SetActive(true);
            baseCompleted.gameObject.SetActive(false);
            iconLock.gameObject.SetActive(false);
            lightOverlay.gameObject.SetActive(true);
            labelNormal.gameObject.SetActive(true);
        }

        public void SetupEndTime(DateTime endDate)
        {
            this.endDate = endDate;
        }

        private void SetupTime()
        {
            // A default(DateTime) value means no end time was set, so the panel stays hidden.
            if (endDate == default(DateTime))
            {
                timePanel.gameObject.SetActive(false);
                return;
            }

            timePanel.gameObject.SetActive(true);
            // Remaining time is measured against AppDateTime.UtcNow. A non-negative span is shown
            // with ToAbbreviatedString(4); once the end has passed, the localized "Finished" text
            // is shown.
            var timespan = endDate.Subtract(AppDateTime.UtcNow);
            timeText.text = timespan.TotalMilliseconds >= 0
                ? timespan.ToAbbreviatedString(4)
                : Localization.Get("Finished");
        }

        /// <summary>
        /// Runs every frame, so the countdown text is rebuilt every frame.
        /// </summary>
        private void Update()
        {
            SetupTime();
        }

        public void SetColor(Color newColor)
        {
            // Looks up the Image on the overlay each time it is called.
            lightOverlay.GetComponent<Image>().color = newColor;
        }

        public void SetSelected(bool isSelected)
        {
            selectedGlow.gameObject.SetActive(isSelected);
        }

        public void SetBadge(int badge)
        {
            badgeView.SetAmount(badge);
        }
    }
}
