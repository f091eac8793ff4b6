/*
 * Fills one popup in one of two modes for a race the kart's cc falls short of. The challenging
 * mode has upgrade, race and cancel buttons, and the required mode has upgrade, store and cancel
 * buttons. Each setup method stores the caller's callbacks in the events, writes the localized
 * title and body text, and shows one button panel while hiding the other. The click handlers raise
 * the stored events, so a setup method must run before a click does anything.
 */
using BRIBEVEL.Kart.Client.UI.Framework;
using BRIBEVEL.Kart.Utils;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace BRIBEVEL.Kart.Client.UI.GameModes
{
    public class ChallengingRacePopupView : AnimatedViewUi
    {
        [SerializeField]
        private Text titleText;

        [SerializeField]
        private Text contentText;

        [SerializeField]
        private GameObject challengingButtonsPanel;

        [SerializeField]
        private Text challengingUpgradeText;

        [SerializeField]
        private Text challengingRaceText;

        [SerializeField]
        private Text challengingCancelText;

        [SerializeField]
        private GameObject requiredButtonsPanel;

        [SerializeField]
        private Text requiredUpgradeText;

        [SerializeField]
        private Text requiredStoreText;

        [SerializeField]
        private Text requiredCancelText;

        /// <summary>
        /// The setup methods assign these with =, so each setup replaces any earlier handler
        /// instead of adding to it.
        /// </summary>
        public event System.Action OnUpgradeAction;
        public event System.Action OnRaceAction;
        public event System.Action OnStoreAction;
        public event System.Action OnCancelAction;

        /// <summary>
        /// The body format gets recommendedCC as {0} and currentCC as {1}: for 120 and 95, the
        /// localized text receives 120, then 95.
        /// </summary>
        public void SetupChallengingPopup(int currentCC, int recommendedCC, System.Action onUpgradeAction, System.Action onRaceAction, System.Action onCancelAction)
        {
            OnUpgradeAction = onUpgradeAction;
            OnRaceAction = onRaceAction;
            OnCancelAction = onCancelAction;

            titleText.text = Localization.Get("challenging_race");
            contentText.text = string.Format(Localization.Get("challenging_race_desc"), recommendedCC, currentCC);

            // Only one panel is visible at a time; the required setup flips both flags the other
            // way.
            challengingButtonsPanel.SetActive(true);
            requiredButtonsPanel.SetActive(false);

            challengingCancelText.text = Localization.Get("cancel_caps");
            challengingUpgradeText.text = Localization.Get("upgrade_kart_caps");
            challengingRaceText.text = Localization.Get("start_race_caps");
        }

        public void SetupRequiredPopup(int currentCC, int requiredCC, System.Action onUpgradeAction, System.Action onStoreAction, System.Action onCancelAction)
        {
            OnUpgradeAction = onUpgradeAction;
            OnStoreAction = onStoreAction;
            OnCancelAction = onCancelAction;

            titleText.text = Localization.Get("challenging_race");
            contentText.text = string.Format(Localization.Get("required_race_desc"), requiredCC, currentCC);

            challengingButtonsPanel.SetActive(false);
            requiredButtonsPanel.SetActive(true);

            requiredCancelText.text = Localization.Get("cancel_caps");
            requiredUpgradeText.text = Localization.Get("upgrade_kart_caps");
            requiredStoreText.text = Localization.Get("go_to_store_caps");
        }

        public void OnUpgradeButtonClick()
        {
            // Null-conditional, so a click before any setup is ignored.
            OnUpgradeAction?.Invoke();
        }

        public void OnRaceButtonClick()
        {
            OnRaceAction?.Invoke();
        }

        public void OnStoreButtonClick()
        {
            OnStoreAction?.Invoke();
        }

        public void OnCancelButtonClick()
        {
            OnCancelAction?.Invoke();
        }
    }
}
