/*
 * MonoBehaviour for the main-menu offer button. It toggles an inner panel, shows a countdown label
 * and forwards clicks to a subscriber, and on odd frames asks its data provider to refresh.
 */
namespace BRIBEVEL.Kart.Client.UI.MainMenu
{
    using System;
    using BRIBEVEL.Kart.Client.UI.Framework;
    using BRIBEVEL.Kart.Utils;
    using UnityEngine;
    using UnityEngine.UI;

    public class ContextOfferView : MonoBehaviour
    {
        [SerializeField]
        private GameObject panel;
        [SerializeField]
        private RectTransform timerBottomPanel;
        [SerializeField]
        private Text timerLabel;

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
        }

        private void Update()
        {
            // A refresh runs only on odd frames, and only once DataProvider is set.
            var evenFrame = Time.frameCount % 2 == 0;
            if (evenFrame)
            {
                return;
            }

            this.DataProvider?.RequestUpdate();
        }

        public void SetViewEnabled(bool isEnabled)
        {
            // Only the inner panel is toggled, so this object's Update keeps running and the panel
            // can come back when an offer appears.
            this.panel.SetActive(isEnabled);
        }

        public void OnClicked()
        {
            this.Clicked?.Invoke();
        }

        public void SetTimerText(string timer)
        {
            this.timerLabel.text = timer;
        }
    }
}
