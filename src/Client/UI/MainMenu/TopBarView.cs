/*
 * Draws the top bar: player name, level progress, soft and hard wallets, energy pips, and the back
 * and settings buttons. Setup stores the data provider, which Update polls every frame, and
 * registers the back, settings and level-change callbacks. Other clicks are raised as public
 * events. Wallet values are set instantly through SetSoft and SetHard, or counted toward a new
 * total over about a second by AnimateDiff, which starts one coroutine per diff.
 */
using System;
using System.Collections;
using BRIBEVEL.Kart.Client.UI.Common;
using BRIBEVEL.Kart.Client.UI.Framework;
using BRIBEVEL.Kart.Utils.RemoteConfig;
using UnityEngine;
using UnityEngine.UI;

namespace BRIBEVEL.Kart.Client.UI.MainMenu {
    public class TopBarView : MonoBehaviour {
        /// <summary>
        /// The provider can only be written from outside; once it is set, Update calls
        /// RequestUpdate on it each frame.
        /// </summary>
        public IDataProvider DataProvider { private get; set; }

        [SerializeField] private GameObject topPanel;
        [SerializeField] private Button backButton;
        [SerializeField] private Button settingsButton;
        [SerializeField] private Text playerNameLabel;
        [SerializeField] private Text levelLabel;
        [SerializeField] private SimpleProgressBar levelProgress;
        [SerializeField] private RectTransform goldIcon;
        [SerializeField] private Text goldWalletLabel;
        [SerializeField] private RectTransform hardIcon;
        [SerializeField] private Text hardWalletLabel;
        [SerializeField] private Text energyLabel;
        [SerializeField] private GameObject energyPanel;
        [SerializeField] private RectTransform xpAnimDestination;

        public Vector3 SoftCurrencyIconPosition => goldIcon.position;
        public Vector3 HardCurrencyIconPosition => hardIcon.position;
        public Vector3 LevelBarPosition => xpAnimDestination.position;

        public event Action PressedChangeName;
        public event Action PressedEnergyBar;
        public event Action<string> PressedCurrencyView;
        /// <summary>
        /// These three events are subscribed only through Setup, and each Setup call adds the given
        /// callbacks again rather than replacing earlier ones.
        /// </summary>
        private event Action PressedBack;
        private event Action PressedSettings;
        private event Action<int, int> ChangedLevel;

        private void OnDestroy() {
            PressedChangeName = null;
            PressedEnergyBar = null;
            PressedCurrencyView = null;
            PressedBack = null;
            PressedSettings = null;
            ChangedLevel = null;
        }

        public void Setup(IDataProvider dataProvider, bool showBack, Action backBtnCallback, Action settingsBtnCallback,
            Action<int, int> changedLevel) {
            DataProvider = dataProvider;

            PressedBack += backBtnCallback;
            PressedSettings += settingsBtnCallback;

            SetBackButtonVisible(showBack);

            ChangedLevel += changedLevel;
        }

        public void SetPlayerName(string playerName) {
            playerNameLabel.text = playerName;
        }

        public void SetSoft(int soft) {
            goldWalletLabel.text = $"{soft}";
        }

        public void SetHard(int hard) {
            hardWalletLabel.text = $"{hard}";
        }

        public void SetEnergy(int energy, int maxEnergy) {
            energyLabel.text = $"{energy}/{maxEnergy}";
            // Pips are the energy panel's children in order: with energy 3 and five children, the
            // first three are active and the last two are hidden.
            for (int i = 0; i < energyPanel.transform.childCount; ++i) {
                var percentBarChild = energyPanel.transform.GetChild(i);
                percentBarChild.gameObject.SetActive(i < energy);
            }
        }

        public void SetLevel(int level, int xp, int maxXp) {
            levelLabel.text = $"LVL {level}";
            // The bar fills from 30 to 90 percent as xp goes from 0 to maxXp; for example, 50 of
            // 100 gives 30 + 30 = 60.
            levelProgress.SetPercentage(30f + xp * 60f / maxXp);
        }

        public void AnimateDiff(TopBarDiff diff) {
            StartCoroutine(AnimateDiffImpl(diff));
        }

        private IEnumerator AnimateDiffImpl(TopBarDiff diff) {
            switch (diff.DiffType) {
                case TopBarDiffType.Soft:
                    var softTotalSeconds = 1.0f;
                    var targetSoft = diff.TotalValue;
                    var targetSoftInitial = targetSoft - diff.DiffAmount;
                    // The step is a hundredth of the change, at least 1, and the step count is the
                    // change divided by the step, so the waits add up to one second. Example: a
                    // total of 1000 after a gain of 250 starts at 750 with step 2 and 125 waits of
                    // 1/125 s, showing 752, 754 and so on up to 1000.
                    var stepSoft = Math.Max((int) Math.Abs(diff.DiffAmount / 100f), 1);
                    var stepsSoft = Math.Abs(diff.DiffAmount / stepSoft);
                    if (targetSoft > targetSoftInitial) {
                        while (targetSoftInitial < targetSoft) {
                            targetSoftInitial += stepSoft;
                            // Clamping keeps the label from passing the target when the step does
                            // not divide the change evenly.
                            SetSoft(Math.Min(targetSoftInitial, targetSoft));
                            yield return new WaitForSeconds(softTotalSeconds / stepsSoft);
                        }
                    } else {
                        while (targetSoft < targetSoftInitial) {
                            targetSoftInitial -= stepSoft;
                            SetSoft(Math.Max(targetSoftInitial, targetSoft));
                            yield return new WaitForSeconds(softTotalSeconds / stepsSoft);
                        }
                    }

                    // Writes the exact total once counting ends, whichever branch ran.
                    SetSoft(targetSoft);
                    break;
                case TopBarDiffType.Hard:
                    var hardTotalSeconds = 1.0f;
                    var hardTarget = diff.TotalValue;
                    var hardTargetInitial = hardTarget - diff.DiffAmount;
                    // Uses the same counting as the soft wallet, applied to the hard wallet label.
                    var hardStep = Math.Max((int) Math.Abs(diff.DiffAmount / 100f), 1);
                    var hardSteps = Math.Abs(diff.DiffAmount / hardStep);
                    if (hardTarget > hardTargetInitial) {
                        while (hardTargetInitial < hardTarget) {
                            hardTargetInitial += hardStep;
                            SetHard(Math.Min(hardTargetInitial, hardTarget));
                            yield return new WaitForSeconds(hardTotalSeconds / hardSteps);
                        }
                    } else {
                        while (hardTarget < hardTargetInitial) {
                            hardTargetInitial -= hardStep;
                            SetHard(Math.Max(hardTargetInitial, hardTarget));
                            yield return new WaitForSeconds(hardTotalSeconds / hardSteps);
                        }
                    }

                    SetHard(hardTarget);
                    break;
                case TopBarDiffType.Level:
                    // Level diffs are only forwarded, with the new total and the change, to the
                    // callback given to Setup; XP diffs do nothing here.
                    ChangedLevel?.Invoke(diff.TotalValue, diff.DiffAmount);
                    break;
                case TopBarDiffType.XP: break;
                default: throw new ArgumentOutOfRangeException();
            }
        }

        public void SetBackButtonVisible(bool visible) {
            backButton.gameObject.SetActive(visible);
            // The settings button shows only when the back button is hidden and remote config
            // enables it.
            settingsButton.gameObject.SetActive(!visible && RemoteConfigUtils.Config.ShowSettings);
        }

        public void OnBackClick() {
            PressedBack?.Invoke();
        }

        public void OnSettingsClick() {
            PressedSettings?.Invoke();
        }

        public void SetTopPanelVisible(bool visible) {
            topPanel.SetActive(visible);
        }

        public void OnChangeNameClick() {
            PressedChangeName?.Invoke();
        }

        public void OnEnergyBarClick() {
            PressedEnergyBar?.Invoke();
        }

        public void OnCurrencyClick(string currencyType) {
            PressedCurrencyView?.Invoke(currencyType);
        }

        private void Update() {
            DataProvider?.RequestUpdate();
        }
    }
}
