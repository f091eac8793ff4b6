/*
 * A cup tile that switches between three looks (completed with stars, current and locked) by
 * toggling child objects. It keeps a locked flag and reports it with its id on click. Setup adds a
 * click handler and sets both labels, and OnDestroy drops all handlers.
 */
using System;
using BRIBEVEL.Kart.Client.Metagame;
using BRIBEVEL.Kart.Client.UI.Common;
using UnityEngine;
using UnityEngine.UI;

namespace BRIBEVEL.Kart.Client.UI.GameModes
{
    public class StoryCupCellView : CellView
    {
        [SerializeField] private RectTransform baseCompleted;
        [SerializeField] private RectTransform baseNormal;
        [SerializeField] private RectTransform iconLock;
        [SerializeField] private RectTransform lightOverlay;
        [SerializeField] private Text labelCompleted;
        [SerializeField] private Text labelNormal;
        [SerializeField] private RectTransform starsPanel;
        [SerializeField] private Image selectedGlow;
        [SerializeField] private Color completedColor;
        [SerializeField] private Color normalColor;

        public string Id { get; set; }
        /// <summary>
        /// Set by the three Setup state methods and passed to click listeners, so they can react
        /// differently to locked cups.
        /// </summary>
        private bool locked;

        public event Action<string, bool> OnCellClickAction; // id, locked

        private void OnDestroy()
        {
            OnCellClickAction = null;
        }

        public void Setup(string id, string txt, Action<string, bool> click)
        {
            Id = id;

            // Handlers add up: each Setup call adds another one, and all of them are released in
            // OnDestroy.
            OnCellClickAction += click;

            labelCompleted.text = txt;
            labelNormal.text = txt;
        }

        public void OnCellClick()
        {
            OnCellClickAction?.Invoke(Id, locked);
        }

        public void SetupCompleted(CupStars stars)
        {
            baseNormal.gameObject.SetActive(false);
            baseCompleted.gameObject.SetActive(true);
            iconLock.gameObject.SetActive(false);
            selectedGlow.color = completedColor;
            starsPanel.gameObject.SetActive(true);
            // Star children are hidden starting from index 0: Two hides the first child, and One
            // hides the first and second. Any other value leaves every child as it was.
            if (stars == CupStars.Two)
            {
                starsPanel.GetChild(0).gameObject.SetActive(false);
            }

            else if (stars == CupStars.One)
            {
                starsPanel.GetChild(0).gameObject.SetActive(false);
                starsPanel.GetChild(1).gameObject.SetActive(false);
            }

            locked = false;
        }

        public void SetupCurrent()
        {
            baseNormal.gameObject.SetActive(true);
            baseCompleted.gameObject.SetActive(false);
            starsPanel.gameObject.SetActive(false);
            iconLock.gameObject.SetActive(false);
            lightOverlay.gameObject.SetActive(true);
            labelNormal.gameObject.SetActive(true);
            locked = false;
            selectedGlow.color = normalColor;
        }

        public void SetupLocked()
        {
            baseNormal.gameObject.SetActive(true);
            baseCompleted.gameObject.SetActive(false);
            starsPanel.gameObject.SetActive(false);
            iconLock.gameObject.SetActive(true);
            lightOverlay.gameObject.SetActive(false);
            labelNormal.gameObject.SetActive(false);
            locked = true;
            selectedGlow.color = normalColor;
        }

        public void SetColor(Color newColor)
        {
            // Expects an Image component on the light overlay object, and tints the overlay rather
            // than the glow.
            lightOverlay.GetComponent<Image>().color = newColor;
        }

        public void SetSelected(bool isSelected)
        {
            // Shows or hides the glow only; its color is set by the state methods.
            selectedGlow.gameObject.SetActive(isSelected);
        }
    }
}
