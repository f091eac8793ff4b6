/*
 * Unity view for the stash screen, with four tabs (rank, level, consumable, reward), a claim
 * panel, a fading feedback text and a cell grid. Setup stores the controller's callbacks and
 * localizes the labels; after that, Unity's per-frame Update calls the update callback, and tab,
 * claim and claim-max clicks are forwarded. The controller pushes state back through
 * UpdateTabsState, SetClaimVisible, ShowFeedbackMessage and SetSingleCollumnGrid. Each tab has an
 * active label, an inactive label and a border, and for every tab exactly one of its two labels is
 * shown.
 */
using System;
using I2.Loc;
using BRIBEVEL.Kart.Client.UI.Common;
using UnityEngine;
using UnityEngine.UI;

namespace BRIBEVEL.Kart.Client.UI.Inventory
{
    public class InventoryStashView : MonoBehaviour
    {
        [Header("Static Text")] [SerializeField]
        private Text title;

        [SerializeField] private Text tabRankLabelActive;
        [SerializeField] private Text tabLevelLabelActive;
        [SerializeField] private Text tabConsumableLabelActive;
        [SerializeField] private Text tabRewardLabelActive;

        [SerializeField] private Text tabRankLabelInactive;
        [SerializeField] private Text tabLevelLabelInactive;
        [SerializeField] private Text tabConsumableLabelInactive;
        [SerializeField] private Text tabRewardLabelInactive;

        [SerializeField] private Text claim;
        [SerializeField] private Text claimMax;

        [Header("Tabs")] [SerializeField] private GameObject activeBorderRank;
        [SerializeField] private GameObject activeBorderLevel;
        [SerializeField] private GameObject activeBorderConsumable;
        [SerializeField] private GameObject activeBorderReward;

        [Header("Others")] [SerializeField] private RectTransform claimPanel;
        [SerializeField] private Text feedbackText;
        [SerializeField] private ScrollableCellGrid itemGrid;
        [SerializeField] private GridLayoutGroup gridLayoutGroup;

        public CellCollectionView CellCollection => itemGrid;

        public Transform GridContent => itemGrid.Content;

        /// <summary>
        /// These events are private, so only Setup can attach handlers, and because it assigns them
        /// it replaces any earlier ones.
        /// </summary>
        private event Action UpdateAction;
        private event Action<StashType> TabSelectAction;
        private event Action ClaimAction;
        private event Action ClaimMaxAction;

        public void Setup(Action updateAction, Action<StashType> tabSelectAction, Action claimAction,
            Action claimMaxAction)
        {
            UpdateAction = updateAction;
            TabSelectAction = tabSelectAction;
            ClaimAction = claimAction;
            ClaimMaxAction = claimMaxAction;

            title.text = Utils.Localization.Get("claim_before_expire");

            tabRankLabelActive.text = Utils.Localization.Get("rank");
            tabLevelLabelActive.text = Utils.Localization.Get("level");
            tabConsumableLabelActive.text = Utils.Localization.Get("consumable");
            tabRewardLabelActive.text = Utils.Localization.Get("reward");

            tabRankLabelInactive.text = Utils.Localization.Get("rank");
            tabLevelLabelInactive.text = Utils.Localization.Get("level");
            tabConsumableLabelInactive.text = Utils.Localization.Get("consumable");
            tabRewardLabelInactive.text = Utils.Localization.Get("reward");

            claim.text = Utils.Localization.Get("claim");
            claimMax.text = Utils.Localization.Get("claim_max");
        }

        /// <summary>
        /// Unity calls this every frame while the component is enabled, so the controller can
        /// refresh each frame without a loop of its own.
        /// </summary>
        private void Update()
        {
            UpdateAction?.Invoke();
        }

        public void OnTabSelect(int stashType)
        {
            // The int is cast straight to StashType without a range check, so the caller must pass
            // the enum's numeric values.
            TabSelectAction?.Invoke((StashType)stashType);
        }

        public void OnClaim()
        {
            ClaimAction?.Invoke();
        }

        public void OnClaimMax()
        {
            ClaimMaxAction?.Invoke();
        }

        public void SetClaimVisible(bool visible)
        {
            claimPanel.gameObject.SetActive(visible);
        }

        public void UpdateTabsState(StashType currentStash)
        {
            // The current tab gets its active label and border shown and its inactive label
            // hidden, and every other tab gets the reverse.
            tabRankLabelActive.gameObject.SetActive(currentStash == StashType.Rank);
            tabLevelLabelActive.gameObject.SetActive(currentStash == StashType.Level);
            tabConsumableLabelActive.gameObject.SetActive(currentStash == StashType.Consumable);
            tabRewardLabelActive.gameObject.SetActive(currentStash == StashType.Reward);

            tabRankLabelInactive.gameObject.SetActive(currentStash != StashType.Rank);
            tabLevelLabelInactive.gameObject.SetActive(currentStash != StashType.Level);
            tabConsumableLabelInactive.gameObject.SetActive(currentStash != StashType.Consumable);
            tabRewardLabelInactive.gameObject.SetActive(currentStash != StashType.Reward);

            activeBorderRank.gameObject.SetActive(currentStash == StashType.Rank);
            activeBorderLevel.gameObject.SetActive(currentStash == StashType.Level);
            activeBorderConsumable.gameObject.SetActive(currentStash == StashType.Consumable);
            activeBorderReward.gameObject.SetActive(currentStash == StashType.Reward);
        }

        public void ShowFeedbackMessage(string message)
        {
            // Setting alpha to 1 with zero duration overrides any fade still running, so a new
            // message starts fully visible.
            feedbackText.CrossFadeAlpha(1f, 0f, false);
            feedbackText.text = message;
            feedbackText.gameObject.SetActive(true);
            // The text then fades to transparent over 1.5 seconds of scaled time, because
            // ignoreTimeScale is false. The object stays active and only its alpha drops.
            feedbackText.CrossFadeAlpha(0f, 1.5f, false);
        }

        public void SetSingleCollumnGrid(bool singleColumn)
        {
            // This is the content rect's width at the moment of the call.
            float gridWidth = GridContent.GetComponent<RectTransform>().rect.width;
            Vector2 gridCellSize = gridLayoutGroup.cellSize;
            // With a single column, cells span the full width at their current height; otherwise
            // they become squares using the height for both sides. For example, a width of 600 and
            // a cell size of (300,120) give (600,120) or (120,120).
            gridCellSize = singleColumn ? new Vector2(gridWidth, gridCellSize.y) : new Vector2(gridCellSize.y, gridCellSize.y);
            gridLayoutGroup.cellSize = gridCellSize;
        }
    }
}
