/*
 * Fills one task row from a TaskEvent and passes its button presses on to handlers that the owner
 * supplies. Setup writes the labels and the milestone counter and bar, and shows the claim button
 * only when there are rewards to claim. It also adds one reward cell per reward of the next
 * milestone and collapses the details. SetupActions stores the five handlers; each On method
 * passes this cell to its handler and does nothing while that handler is unset.
 */
using System;
using BRIBEVEL.Kart.Client.Metagame;
using BRIBEVEL.Kart.Client.UI.Common;
using UnityEngine;
using UnityEngine.UI;

namespace BRIBEVEL.Kart.Client.UI.Tasks.Source.Tasks
{
    /// <summary>
    /// Task row: title, points and the next milestone with its rewards; a click toggles the
    /// details, which hold the info, leaderboard and claim buttons.
    /// </summary>
    public class TasksCellView : CellView
    {
        [SerializeField] private Text titleLabel = default;
        [SerializeField] private Text descriptionLabel = default;
        [SerializeField] private Text pointsLabel = default;
        [SerializeField] private Text milestoneLabel = default;
        [SerializeField] private SimpleProgressBar milestoneProgressBar = default;
        [SerializeField] private GameObject details = default;
        [SerializeField] private GameObject ongoingPanel = default;
        [SerializeField] private GameObject finishedPanel = default;
        [SerializeField] private GameObject claimBtn = default;
        [SerializeField] private GameObject itemsPanel = default;
        [SerializeField] private GameObject itemPrefab = default;

        private Action<CellView> morePointsInfoAction;
        private Action<CellView> milestoneRewardsInfoAction;
        private Action<CellView> leaderboardAction;
        private Action<CellView> rankRewardsInfoAction;
        private Action<CellView> claimRewardsAction;

        public void Setup(TaskEvent taskEvent, AssetsConfig config, bool hasRewardsToClaim)
        {
            titleLabel.text = taskEvent.GetTitle();
            descriptionLabel.text = taskEvent.Description;
            pointsLabel.text = string.Format("{0} PTS", taskEvent.Rank.CurrentPoints);

            var milestone = taskEvent.GetNextMilestone();
            // Shows the milestone index over the milestone count, for example 2/5.
            milestoneLabel.text = string.Format("{0}/{1}", taskEvent.GetMilestoneIndex(), taskEvent.GetMilestonesCount());
            // A next milestone of 0 gives a full bar and avoids dividing by zero; otherwise, for
            // example, 30 achieved points toward a milestone of 120 give 30 * 100 / 120 = 25
            // percent, computed in float because of the 100f.
            milestoneProgressBar.SetPercentage(milestone == 0 ? 100f : taskEvent.GetAchievedMilestonePoints(milestone) * 100f / milestone);
            claimBtn.SetActive(hasRewardsToClaim);

            foreach (var reward in taskEvent.GetRewardsByMilestone(milestone))
            {
                // Passing false keeps the prefab's local layout under the panel instead of its
                // world position.
                var rewardCell = Instantiate(itemPrefab, itemsPanel.transform, false);
                // The reward key picks the item's sprite and colour, and the value is the amount
                // shown.
                rewardCell.GetComponent<MetagameItemCellView>().SetupWithValue(config.MetagameItems.GetItemSprite(reward.Key),
                    reward.Value, config.MetagameItems.GetViewColor(reward.Key));
            }

            // Details start collapsed after each Setup, whatever ToggleDetails left before.
            details.SetActive(false);
        }

        public void SetupActions(Action<CellView> morePointsInfo, Action<CellView> milestoneRewardsInfo, Action<CellView> leaderboard,
            Action<CellView> rankRewardsInfo, Action<CellView> claimRewards)
        {
            morePointsInfoAction = morePointsInfo;
            milestoneRewardsInfoAction = milestoneRewardsInfo;
            leaderboardAction = leaderboard;
            rankRewardsInfoAction = rankRewardsInfo;
            claimRewardsAction = claimRewards;
        }

        /// <summary>
        /// A finished task shows its result panel in place of the ongoing one.
        /// </summary>
        public void IsFinished(bool finished)
        {
            ongoingPanel.SetActive(!finished);
            finishedPanel.SetActive(finished);
        }

        public void ToggleDetails()
        {
            // Flips on activeSelf, the object's own flag, so it toggles correctly even while a
            // parent is hidden.
            details.SetActive(!details.activeSelf);
        }

        public void OnMorePointsInfo()
        {
            morePointsInfoAction?.Invoke(this);
        }

        public void OnMilestoneRewardsInfo()
        {
            milestoneRewardsInfoAction?.Invoke(this);
        }

        public void OnLeaderboard()
        {
            leaderboardAction?.Invoke(this);
        }

        public void OnRankRewardsInfo()
        {
            rankRewardsInfoAction?.Invoke(this);
        }

        public void OnClaimRewards()
        {
            claimRewardsAction?.Invoke(this);
        }
    }
}
