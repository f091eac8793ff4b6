/*
 * Settings popup view: Setup sets the audio slider and localizes the section texts, SetVersion
 * shows the version string, and the close, support and slider handlers raise events for the
 * controller to handle. The three sync provider cells are public fields so the controller can
 * configure each one.
 */
using System;
using BRIBEVEL.Kart.Client.UI.Framework;
using BRIBEVEL.Kart.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace BRIBEVEL.Kart.Client.UI.Settings
{
    public class SettingsPopupView : AnimatedViewUi
    {
        [Header("Account")]
        [SerializeField] private Text accountTitle;
        [SerializeField] private Text accountDescription;
        public SyncProviderCellView FacebookProvider;
        public SyncProviderCellView GameCenterProvider;
        public SyncProviderCellView GooglePlayProvider;
        
        [Header("Audio")]
        [SerializeField] private Text audioTitle;
        [SerializeField] private Slider audioSlider;
        
        [Header("Support")]
        [SerializeField] private Text supportTitle;
        [SerializeField] private Text supportDescription;
        [SerializeField] private Text supportButtonLabel;
        
        [Header("Version")]
        [SerializeField] private Text versionTitle;
        [SerializeField] private Text versionLabel;
        
        public event Action CloseClicked;
        public event Action SupportClicked;
        public event Action<float> AudioSliderMoved;

        private void OnDestroy()
        {
            // Clearing the events on destroy drops every subscriber, so no controller stays
            // referenced through a destroyed view.
            CloseClicked = null;
            SupportClicked = null;
            AudioSliderMoved = null;
        }

        public void Setup(float audioVolume)
        {
            audioSlider.value = audioVolume;
            
            accountTitle.text = Localization.Get("account");
            accountDescription.text = Localization.Get("acc_sync_description");
            audioTitle.text = Localization.Get("audio");
            supportTitle.text = Localization.Get("support");
            supportDescription.text = Localization.Get("support_description");
            // The button reuses the "support" key, so it reads the same as the section title.
            supportButtonLabel.text = Localization.Get("support");
            versionTitle.text = Localization.Get("version");
        }

        public void SetVersion(string version)
        {
            versionLabel.text = version;
        }

        public void OnCloseClick()
        {
            CloseClicked?.Invoke();
        }

        public void OnSupportClick()
        {
            SupportClicked?.Invoke();
        }

        public void OnAudioSliderMove()
        {
            // Reads the slider at the moment of the call and passes its current value, which the
            // controller clamps to the 0 to 1 range before use.
            AudioSliderMoved?.Invoke(audioSlider.value);
        }
    }
}
