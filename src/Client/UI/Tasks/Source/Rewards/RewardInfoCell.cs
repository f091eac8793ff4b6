/*
 * Renders one reward row that shows either a milestone header or a rank header, plus a shared
 * claim button and a panel of reward items. Each public setup method turns one header on and the
 * other off, fills that header's labels and the claim button, then instantiates one item prefab
 * per reward entry under the items panel. SetupActions stores the claim callback, and OnClaim
 * fires it with this cell when the claim button calls it.
 */
using System;
using BRIBEVEL.Kart.Client.Metagame;
using BRIBEVEL.Kart.Client.UI.Common;
using BRIBEVEL.Kart.Client.UI.Tasks.Source.Tasks;
using UnityEngine;
using UnityEngine.UI;

namespace BRIBEVEL.Kart.Client.UI.Tasks.Source.Rewards
{
    public class RewardInfoCell : CellView
    {
        /// <summary>
        /// Holds the single callback given to SetupActions; assigning replaces any earlier one, and
        /// OnClaim does nothing until one is set.
        /// </summary>
        private event Action<CellView> OnClaimAction;
        
        [Header("Milestone header")]
        [SerializeField] private GameObject milestoneHeader = default;
        [SerializeField] private Text milestoneStatusLabel = default;
        [SerializeField] private Text milestoneLabel = default;
        [SerializeField] private Text milestonePointsLabel = default;
        [SerializeField] private Text milestoneProgressLabel = default;
        [SerializeField] private SimpleProgressBar milestoneProgressBar = default;
        [Header("Rank header")]
        [SerializeField] private GameObject rankHeader = default;
        [SerializeField] private Text rankTitle = default;
        [SerializeField] private Text rankUser = default;
        [Header("Shared")]
        [SerializeField] private GameObject claimBtn = default;
        [SerializeField] private GameObject itemsPanel = default;
        [SerializeField] private GameObject itemPrefab = default;

        public void SetupMilestone(int milestone, int points, int milestonePoints, bool hasRewardToClaim, AssetsConfig config, ItemAmountMap rewards)
        {
            rankHeader.SetActive(false);
            milestoneHeader.SetActive(true);
            SetupMilestoneInfo(milestone, points, milestonePoints, hasRewardToClaim);
            SetupRewards(config, rewards);
        }

        public void SetupRank(string title, string userRank, bool hasRewardsToClaim, AssetsConfig config, ItemAmountMap rewards)
        {
            rankHeader.SetActive(true);
            milestoneHeader.SetActive(false);
            SetupRankInfo(title, userRank, hasRewardsToClaim);
            SetupRewards(config, rewards);
        }

        public void SetupActions(Action<CellView> claimAction)
        {
            this.OnClaimAction = claimAction;
        }
        
        private void SetupRankInfo(string title, string userRank, bool hasRewardsToClaim)
        {
            rankTitle.text = title;
            rankUser.text = userRank;
            claimBtn.SetActive(hasRewardsToClaim);
        }

        private void SetupMilestoneInfo(int milestone, int currentPoints, int milestonePoints, bool hasRewardToClaim)
        {
            // A milestone worth 0 points counts as 100 percent, which also avoids dividing by
            // zero; otherwise 30 of 120 points gives 25, and 150 of 100 gives 150.
            var percentageFloat = milestonePoints == 0 ? 100f : (currentPoints * 100) / (float) milestonePoints;
            // Reached as soon as the points equal the target, so 120 of 120 already shows
            // ACHIEVED!.
            bool achieved = currentPoints >= milestonePoints;

            milestoneLabel.text = milestone.ToString();
            milestonePointsLabel.text = string.Format("{0}/{1} PTS", currentPoints, milestonePoints);
            milestoneProgressLabel.text = string.Format("{0}%", percentageFloat);
            milestoneStatusLabel.text = achieved ? "ACHIEVED!" : "IN PROGRESS...";
            
            milestoneProgressBar.SetPercentage(percentageFloat);
            // The claim button follows the caller's flag, not the achieved state computed above.
            claimBtn.SetActive(hasRewardToClaim);
        }

        private void SetupRewards(AssetsConfig assetsConfig, ItemAmountMap rewards)
        {
            foreach (var reward in rewards)
            {
                // instantiateInWorldSpace is false, so each item keeps its prefab's local position
                // relative to the items panel; the prefab must carry a MetagameItemCellView.
                var rewardCell = Instantiate(itemPrefab, itemsPanel.transform, false);
                rewardCell.GetComponent<MetagameItemCellView>().SetupWithValue(assetsConfig.MetagameItems.GetItemSprite(reward.Key),
                    reward.Value, assetsConfig.MetagameItems.GetViewColor(reward.Key));
            }
        }

        public void OnClaim()
        {
            OnClaimAction?.Invoke(this);
        }
    }
}
