/*
 * Drives the ranked mode screen: a list of cup cells, the selected cup's name and start button,
 * milestone and rank reward grids, and a task progress bar with its claim button. Button clicks
 * are raised as events for a controller. ResetCup clears the selection-dependent parts and SetCup
 * fills them for one cup, with a null cup falling back to ResetCup. SetCupCompletion picks which
 * info panel is visible, and SetCupTaskInfo reads that panel to decide which claim button to
 * toggle, so the two must be called in that order.
 */
using System;
using DG.Tweening;
using BRIBEVEL.Kart.Client.Metagame;
using BRIBEVEL.Kart.Client.UI.Common;
using BRIBEVEL.Kart.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace BRIBEVEL.Kart.Client.UI.GameModes
{
    public class RankedView : MonoBehaviour
    {
        public FeedbackMessageView FeedbackOverlay;

        public event Action StartCupAction;
        public event Action LeaderboardAction;
        public event Action RewardsAction;
        public event Action ClaimAction;
        
        [SerializeField]
        private RectTransform rankedContent;
        
        [SerializeField]
        private Text cupName;
        [SerializeField]
        private Button btnStartCup;
        
        [SerializeField]
        private RectTransform milestoneCheck;
        [SerializeField]
        private Text milestoneLabel;
        [SerializeField]
        private ScrollableCellGrid milestoneRewardsGrid;
        public CellCollectionView RewardsCellCollection => milestoneRewardsGrid;
        public Transform RewardsGridContent => milestoneRewardsGrid.Content;

        [SerializeField]
        private RectTransform rankCheck;
        [SerializeField]
        private Text rankLabel;
        [SerializeField]
        private ScrollableCellGrid rankRewardsGrid;
        public CellCollectionView FlawlessCellCollection => rankRewardsGrid;
        public Transform FlawlessGridContent => rankRewardsGrid.Content;
        
        [SerializeField]
        private Text actionBtnLabel;
        [SerializeField]
        private RectTransform cupInfo;
        [SerializeField]
        private RectTransform finishedCupInfo;

        [Header("Progress")]
        [SerializeField]
        private SimpleProgressBar progressBar;
        [SerializeField]
        private Text milestoneNumber;
        [SerializeField]
        private Text progressNumber;
        [SerializeField]
        private Text score;
        [SerializeField]
        private RectTransform claimBtn;
        [SerializeField]
        private RectTransform finishedCupClaimBtn;
        private RectTransform cupNameRect;
        
        /// <summary>
        /// The name's RectTransform is cached once for the punch animation in SetCup.
        /// </summary>
        private void Awake()
        {
            cupNameRect = cupName.GetComponent<RectTransform>();
        }

        public void AddRankedCell(StorySeasonBaseCellView cell)
        {
            // Passing false keeps the cell's local layout values rather than its world position.
            cell.transform.SetParent(rankedContent, false);
        }

        public void ClearRanked()
        {
            rankedContent.DestroyAllChildren();
        }

        //ResetCup is used to setup the info that is independent from the selected cup and should not be refreshed when switching between cups.
        public void ResetCup()
        {
            cupName.text = "CHOOSE CUP";
            
            btnStartCup.gameObject.SetActive(false);
            milestoneRewardsGrid.gameObject.SetActive(false);
            rankRewardsGrid.gameObject.SetActive(false);
        }
        
        //SetCup is used repeateadly when switching the cups, and it does not reset anything that is independent from the selected cup
        public void SetCup(Cup cup)
        {
            // A null cup returns the screen to its "CHOOSE CUP" state.
            if (cup == null)
            {
                ResetCup();
                return;
            }

            cupName.text = Localization.Get(cup.Id);
            
            btnStartCup.gameObject.SetActive(true);
            milestoneRewardsGrid.gameObject.SetActive(true);
            // The milestone check mark is hidden on every cup switch and is not shown again
            // anywhere in this class.
            milestoneCheck.gameObject.SetActive(false);
            
            // Resetting the scale before punching keeps quick cup switches from leaving the name
            // enlarged by an unfinished tween.
            cupNameRect.localScale = Vector3.one;
            cupNameRect.DOPunchScale(new Vector3(0.2f, 0.2f, 0.2f), 0.4f);
        }

        public void SetCupCompletion(bool finished)
        {
            cupInfo.gameObject.SetActive(!finished);
            
            finishedCupInfo.gameObject.SetActive(finished);
            
            btnStartCup.gameObject.SetActive(!finished);
        }

        /// <summary>
        /// Hiding also clears the check mark, but showing does not bring it back.
        /// </summary>
        public void SetMilestonerRewardsVisible(bool visible)
        {
            milestoneLabel.gameObject.SetActive(visible);
            milestoneRewardsGrid.gameObject.SetActive(visible);
            if (!visible)
            {
                milestoneCheck.gameObject.SetActive(false);
            }
        }
        
        public void SetRankRewardsVisible(bool visible)
        {
            rankLabel.gameObject.SetActive(visible);
            rankRewardsGrid.gameObject.SetActive(visible);
            if (!visible)
            {
                rankCheck.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Only StartCupAction is cleared here. LeaderboardAction, RewardsAction and ClaimAction
        /// keep their subscribers.
        /// </summary>
        private void OnDestroy()
        {
            StartCupAction = null;
        }


        public void OnStartCupClick()
        {
            StartCupAction?.Invoke();
        }

        public void OnRewardsClick()
        {
            RewardsAction?.Invoke();
        }

        public void OnLeaderboardClick()
        {
            LeaderboardAction?.Invoke();
        }

        public void OnClaimClick()
        {
            // The claim button is hidden before the event is raised. It only comes back when
            // SetCupTaskInfo is called again with hasPrizes true.
            claimBtn.gameObject.SetActive(false);
            ClaimAction?.Invoke();
        }

        public void SetCupActive(bool isActive)
        {
            actionBtnLabel.text = isActive ? "CONTINUE" : "ENTER";
        }
        
        public void SetCupTaskInfo(int milestone, int taskScore, int total, bool hasPrizes)
        {
            // Progress is capped at 100. For example, 30 of 40 gives 75 and 50 of 40 gives 100. A
            // total of 0 gives Infinity, capped to 100, or NaN when the score is also 0, and
            // Math.Min passes NaN through.
            float percentage = Math.Min((float)taskScore / total * 100, 100);
            progressBar.SetPercentage(percentage);
            milestoneNumber.text = milestone.ToString();
            progressNumber.text = $"{percentage}%";
            score.text = $"{taskScore}/{total}";

            // Whichever panel SetCupCompletion made active decides whether the finished-cup claim
            // button or the normal one follows hasPrizes.
            if (finishedCupInfo.gameObject.activeSelf)
            {
                finishedCupClaimBtn.gameObject.SetActive(hasPrizes);
            }
            else
            {
                claimBtn.gameObject.SetActive(hasPrizes);
            }
        }
    }
}
