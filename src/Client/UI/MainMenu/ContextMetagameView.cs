/*
 * MonoBehaviour for the main-menu suggestion button. It shows a sprite and a bottom panel labelled
 * with the localized "suggested" text, and forwards clicks to a subscriber. On odd frames it asks
 * its data provider to refresh, so the controller re-evaluates the suggestion.
 */
namespace BRIBEVEL.Kart.Client.UI.MainMenu
{
    using System;
    using BRIBEVEL.Kart.Client.UI.Framework;
    using BRIBEVEL.Kart.Utils;
    using UnityEngine;
    using UnityEngine.UI;

    public class ContextMetagameView : MonoBehaviour
    {
        [SerializeField]
        private Image image;
        [SerializeField]
        private RectTransform bottomPanel;
        [SerializeField]
        private Text label;

        public IDataProvider DataProvider { private get; set; }

        public event Action Clicked;

        private void OnDestroy()
        {
            this.Clicked = null;
        }

        public void Setup(IDataProvider dataProvider, Action clicked)
        {
            this.DataProvider = dataProvider;
            this.Clicked += clicked;

            const string textKey = "suggested";
            // The label is set once here and is not changed elsewhere in this class.
            SetPanelText(Localization.Get(textKey));
        }

        private void Update()
        {
            // A refresh runs only on odd frames, and only once DataProvider is assigned.
            var evenFrame = Time.frameCount % 2 == 0;
            if (evenFrame)
            {
                return;
            }

            this.DataProvider?.RequestUpdate();
        }

        public void OnClicked()
        {
            this.Clicked?.Invoke();
        }

        public void SetSprite(Sprite sprite)
        {
            this.image.sprite = sprite;
        }

        public void SetPanelVisible(bool visible)
        {
            this.bottomPanel.gameObject.SetActive(visible);
        }

        private void SetPanelText(string text)
        {
            this.label.text = text;
        }
    }
}
