/*
 * MonoBehaviour for the main-menu gacha shortcut. It shows a gacha sprite with a punch animation,
 * switches between a timer panel and a ready panel, and forwards clicks to a subscriber. On odd
 * frames it asks its data provider to refresh it, so the controller behind IDataProvider pushes
 * state in through the setters.
 */
namespace BRIBEVEL.Kart.Client.UI.MainMenu
{
    using DG.Tweening;
    using System;
    using BRIBEVEL.Kart.Client.UI.Framework;
    using UnityEngine;
    using UnityEngine.UI;

    public class ContextGachaView : MonoBehaviour
    {
        [SerializeField]
        private Image gachaImage;
        [SerializeField]
        private RectTransform timerBottomPanel;
        [SerializeField]
        private Text timerLabel;
        [SerializeField]
        private RectTransform readyBottomPanel;

        public IDataProvider DataProvider { private get; set; }

        public event Action Clicked;

        private void OnDestroy()
        {
            // Drops all subscribers when the object is destroyed; Setup adds handlers with +=
            // rather than replacing them.
            this.Clicked = null;
        }

        public void Setup(IDataProvider dataProvider, Action clicked)
        {
            this.DataProvider = dataProvider;
            this.Clicked += clicked;
        }

        private void Update()
        {
            // A refresh runs only on odd frames: frame 7 refreshes and frame 8 skips. Nothing
            // happens until DataProvider is set.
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

        public void SetGachaImage(Sprite gachaSprite)
        {
            this.gachaImage.sprite = gachaSprite;
            var gachaRt = gachaImage.GetComponent<RectTransform>();
            // Scale is reset to one so each punch starts from the normal size.
            gachaRt.localScale = Vector3.one;
            // Punches the scale by 0.25 on every axis over one second, with a vibrato of 5.
            gachaRt.DOPunchScale(new Vector3(0.25f, 0.25f, 0.25f), 1, 5);
        }

        public void SetTimerVisible()
        {
            this.timerBottomPanel.gameObject.SetActive(true);
            this.readyBottomPanel.gameObject.SetActive(false);
        }

        public void SetReadyVisible()
        {
            this.timerBottomPanel.gameObject.SetActive(false);
            this.readyBottomPanel.gameObject.SetActive(true);
        }

        public void SetTimerText(string timer)
        {
            this.timerLabel.text = timer;
        }
    }
}
