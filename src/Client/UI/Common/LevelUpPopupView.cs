/*
 * Shows the level-up popup. Setup stores the OK callback, writes the previous and new level
 * numbers, fills the fixed labels from Localization and plays a punch-scale tween on the new level
 * number. Its controller fills the reward grid through CellCollection and GridContent and toggles
 * the no-rewards label with SetNoRewardsVisible. OnOkPressed then raises the callback given to
 * Setup.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using BRIBEVEL.Kart.Client.UI.Framework;
using BRIBEVEL.Kart.Utils;

namespace BRIBEVEL.Kart.Client.UI.Common
{
    public class LevelUpPopupView : AnimatedViewUi
    {
        [Header("Static Text")]
        [SerializeField] private Text titleLabel;
        [SerializeField] private Text congratulationsLabel;
        [SerializeField] private Text prevLevelLabel;
        [SerializeField] private Text newLevelLabel;
        [SerializeField] private Text rewardsLabel;
        [SerializeField] private Text noRewardsLabel;
        [SerializeField] private Text buttonLabel;

        [Header("Others")]
        [SerializeField] private ScrollableCellGrid rewardGrid;

        public CellCollectionView CellCollection { get => rewardGrid; }
        public Transform GridContent { get => rewardGrid.Content; }

        private event Action PressedOk;

        public void Setup(Action pressedOk, int prevLevel, int newLevel)
        {
            // Handlers accumulate, so each further Setup call adds the callback again without
            // removing the earlier one.
            PressedOk += pressedOk;

            prevLevelLabel.text = $"{prevLevel}";
            newLevelLabel.text  = $"{newLevel}";

            congratulationsLabel.text = Localization.Get("congratulations");
            titleLabel.text           = Localization.Get("level_up");
            rewardsLabel.text         = Localization.Get("rewards");
            noRewardsLabel.text       = Localization.Get("no_rewards");
            buttonLabel.text          = Localization.Get("ok");

            var newLevelTransform = newLevelLabel.GetComponent<RectTransform>();
            // Resetting to unit scale first means the punch always starts from normal size.
            newLevelTransform.localScale = Vector3.one;

            // The label grows by 0.25 on each axis, to 1.25, and settles back over one second with
            // five oscillations.
            newLevelTransform.DOPunchScale(punch: Vector3.one * 0.25f, duration:1.0f, vibrato: 5, elasticity: 1.0f);
        }

        public void SetNoRewardsVisible(bool visible)
        {
            noRewardsLabel.gameObject.SetActive(visible);
        }

        public void OnOkPressed()
        {
            // Raises every callback added through Setup, and does nothing if none was added.
            PressedOk?.Invoke();
        }
    }
}
