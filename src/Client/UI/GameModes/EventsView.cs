/*
 * A Unity view for the events screen: a container of season cells, a cup info panel with name,
 * recommended CC and start button, and two reward grids, regular and flawless, each with a check
 * mark. Controllers fill the grids through the exposed collection and content properties and
 * listen to StartCupAction, which OnStartCupClick raises. cupNameRect is cached in Awake and used
 * by SetCup's punch animation, so SetCup relies on Awake having run. Check marks follow
 * SetCupCompletion, while SetCup and the visibility setters turn them off.
 */
using DG.Tweening;
using BRIBEVEL.Kart.Client.Metagame;
using BRIBEVEL.Kart.Client.UI.Common;
using BRIBEVEL.Kart.Utils;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace BRIBEVEL.Kart.Client.UI.GameModes
{
    public class EventsView : MonoBehaviour
    {
        [SerializeField] RectTransform eventsContent;

        [SerializeField] GameObject cupInfoPanel;
        [SerializeField] Text cupName;
        [SerializeField] Text cupRecommendedCC;
        [SerializeField] Button btnStartCup;

        [SerializeField] RectTransform regularCheck;
        [SerializeField] Text regularLabel;
        [SerializeField] ScrollableCellGrid regularRewardsGrid;

        [SerializeField] RectTransform flawlessCheck;
        [SerializeField] Text flawlessLabel;
        [SerializeField] ScrollableCellGrid flawlessRewardsGrid;
        /// <summary>
        /// Cached once in Awake for the punch animation in SetCup.
        /// </summary>
        RectTransform cupNameRect;

        public FeedbackMessageView FeedbackOverlay;

        public CellCollectionView RewardsCellCollection => regularRewardsGrid;
        public Transform RewardsGridContent => regularRewardsGrid.Content;

        public CellCollectionView FlawlessCellCollection => flawlessRewardsGrid;
        public Transform FlawlessGridContent => flawlessRewardsGrid.Content;

        public event Action StartCupAction;

        void Awake()
        {
            cupNameRect = cupName.GetComponent<RectTransform>();
        }

        public void AddEventsCell(StorySeasonBaseCellView cell)
        {
            // Passing false keeps the cell's local layout values instead of its world position.
            cell.transform.SetParent(eventsContent, false);
            cell.SetContainer(eventsContent);
        }

        public void ClearEvents()
        {
            eventsContent.DestroyAllChildren();
        }

        public void ResetCup()
        {
            // Hides the start button and both grids, but leaves the info panel, labels and check
            // marks as they are.
            cupName.text             = "CHOOSE CUP";
            btnStartCup.gameObject.SetActive(false);
            regularRewardsGrid.gameObject.SetActive(false);
            flawlessRewardsGrid.gameObject.SetActive(false);
        }

        public void SetCup(Cup cup)
        {
            // A null cup falls back to the empty state.
            if (cup is null)
            {
                ResetCup();
                return;
            }

            cupInfoPanel.SetActive(true);
            cupName.text = Localization.Get(cup.Id);
            cupRecommendedCC.text = Localization.Get("recommended_cc") + ": " + cup.CCRecommended.ToString();
            btnStartCup.gameObject.SetActive(true);
            regularRewardsGrid.gameObject.SetActive(true);
            // Checks start hidden on each cup change, and SetCupCompletion then turns on the
            // earned ones.
            regularCheck.gameObject.SetActive(false);
            flawlessRewardsGrid.gameObject.SetActive(true);
            flawlessCheck.gameObject.SetActive(false);

            // Scale is reset before the punch so fast repeated calls do not start from a mid-tween
            // scale. The punch is 0.2 per axis over 0.4 seconds with vibrato 5.
            cupNameRect.localScale = Vector3.one;
            cupNameRect.DOPunchScale(new Vector3(0.2f, 0.2f,0.2f),0.4f, 5);
        }

        public void SetCupCompletion(CupStars stars)
        {
            // Two stars show only the regular check, three show both, and any other value shows
            // neither.
            switch (stars)
            {
                case CupStars.Two:
                    flawlessCheck.gameObject.SetActive(false);
                    regularCheck.gameObject.SetActive(true);
                    break;
                case CupStars.Three:
                    flawlessCheck.gameObject.SetActive(true);
                    regularCheck.gameObject.SetActive(true);
                    break;
                default: // CupStars.One
                    flawlessCheck.gameObject.SetActive(false);
                    regularCheck.gameObject.SetActive(false);
                    break;
            }
        }

        public void SetRegularRewardsVisible(bool visible)
        {
            regularLabel.gameObject.SetActive(visible);
            regularRewardsGrid.gameObject.SetActive(visible);

            // Hiding a section also clears its check, but showing it again does not bring the
            // check back.
            if (!visible)
            {
                regularCheck.gameObject.SetActive(false);
            }
        }

        public void SetFlawlessRewardsVisible(bool visible)
        {
            flawlessLabel.gameObject.SetActive(visible);
            flawlessRewardsGrid.gameObject.SetActive(visible);

            if (!visible)
            {
                flawlessCheck.gameObject.SetActive(false);
            }
        }

        void OnDestroy()
        {
            // Drops all subscribers when the view is destroyed.
            StartCupAction = null;
        }

        public void OnStartCupClick()
        {
            // With no subscribers the click does nothing.
            StartCupAction?.Invoke();
        }
    }
}
