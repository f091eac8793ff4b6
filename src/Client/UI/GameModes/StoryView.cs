/*
 * Drives the story-mode selection screen. A controller fills it through SetSeries, SetCup or
 * SetQuickRace and subscribes to the public events, which the click handler methods raise.
 * ResetCup hides the start button and both reward grids until SetCup shows them again.
 * SetCupCompletion and the two Set...RewardsVisible methods then adjust the check marks and reward
 * panels for the shown cup. The pin handlers change the highlighted mode before raising their
 * callback, so listeners already see the new selection.
 */
using System;
using DG.Tweening;
using BRIBEVEL.Kart.Client.Metagame;
using BRIBEVEL.Kart.Client.UI.Common;
using BRIBEVEL.Kart.Client.UI.Tutorial;
using BRIBEVEL.Kart.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace BRIBEVEL.Kart.Client.UI.GameModes
{
    public class StoryView : MonoBehaviour
    {
        /// <summary>
        /// Chosen by series index modulo the array length, so an empty array makes SetSeries throw
        /// DivideByZeroException.
        /// </summary>
        [SerializeField] private Sprite[] seriesBg = null;
        [SerializeField] private Image seriesBgImage = null;
        [SerializeField] private Text seriesName = null;
        
        [SerializeField] private Text cupName = null;
        [SerializeField] private Text cupRecommendedCC = null;
        [SerializeField] private GameObject cupRecommendedCCWarning = null;
        [SerializeField] private Button btnStartCup = null;
        [SerializeField] private TutorialHand tutorialHand = null;
        [SerializeField] private Text cupIndexTotal = null;
        [SerializeField] private Text cupRaceEnergyCost = null;
        
        [SerializeField] private Text quickRaceTitle = null;
        [SerializeField] private Text quickRaceDescription = null;
        [SerializeField] private Text quickRaceEnergyCost = null;

        [SerializeField] private RectTransform regularCheck = null;
        [SerializeField] private Text regularLabel = null;
        /// <summary>
        /// HandlePins applies these two colours to each pin's icon and text.
        /// </summary>
        [SerializeField] private Color notSelectedPin;
        [SerializeField] private Color selectedPin;
        [SerializeField] private GameObject simpleCupPin = null;
        [SerializeField] private GameObject simpleCupSelected = null;
        [SerializeField] private Image simpleCupIcon = null;
        [SerializeField] private Text simpleCupText = null;
        [SerializeField] private GameObject specialCupPin = null;
        [SerializeField] private GameObject specialCupSelected = null;
        [SerializeField] private Image specialCupIcon = null;
        [SerializeField] private Text specialCupText = null;
        [SerializeField] private GameObject quickRacePin = null;
        [SerializeField] private GameObject quickRaceSelected = null;
        [SerializeField] private Image quickRaceIcon = null;
        [SerializeField] private Text quickRaceText = null;

        [SerializeField] private Button cupSelectNextButton = null;
        [SerializeField] private Button cupSelectPreviousButton = null;
        [SerializeField] private Button seriesSelectNextButton = null;
        [SerializeField] private Button seriesSelectPreviousButton = null;

        [SerializeField] private Text trackInfoText = null;
        [SerializeField] private Image trackImage = null;

        [SerializeField] private GameObject cupPanel = null;
        [SerializeField] private GameObject quickRacePanel = null;

        /// <summary>
        /// SetCup colours the CC label with these, depending on whether bestCC reaches the active
        /// threshold.
        /// </summary>
        [SerializeField] private Color notMetRequirements;
        [SerializeField] private Color metRequirements;

        [SerializeField] private ScrollableCellGrid regularRewardsGrid = null;
        
        [SerializeField] private RectTransform flawlessCheck = null;
        [SerializeField] private Text flawlessLabel = null;
        [SerializeField] private ScrollableCellGrid flawlessRewardsGrid = null;

        
        /// <summary>
        /// Cached in Awake so SetCup can reset and punch the scale, which means SetCup must not run
        /// before Awake.
        /// </summary>
        private RectTransform cupNameRect;
        
        public CellCollectionView RewardsCellCollection => regularRewardsGrid;
        public Transform RewardsGridContent => regularRewardsGrid.Content;
        
        public CellCollectionView FlawlessCellCollection => flawlessRewardsGrid;
        public Transform FlawlessGridContent => flawlessRewardsGrid.Content;

        /// <summary>
        /// Each event is raised only by its matching click handler below, with a null check, so
        /// having no subscriber is allowed.
        /// </summary>
        public event Action StartCupAction;
        public event Action QuickRaceAction;
        public event Action OnSimpleCupCallback;
        public event Action OnSpecialCupCallback;
        public event Action OnQuickRaceCallback;
        public event Action OnNextCupAction;
        public event Action OnPreviousCupAction;
        public event Action OnNextSeriesAction;
        public event Action OnPreviousSeriesAction;

        private void Awake()
        {
            cupNameRect = cupName.GetComponent<RectTransform>();
        }

        public void ResetCup()
        {
            cupName.text = "CHOOSE CUP";
            seriesName.text = string.Empty;
            btnStartCup.gameObject.SetActive(false);
            regularRewardsGrid.gameObject.SetActive(false);
            flawlessRewardsGrid.gameObject.SetActive(false);
        }

        /// <summary>
        /// The background cycles through the sprites: with 3 sprites, series index 4 uses sprite 1.
        /// The next-series arrow is enabled only while index is below mostAchieved.
        /// </summary>
        public void SetSeries(Series series, int index, int mostAchieved)
        {
            seriesName.text = Localization.Get(series.Id);
            seriesBgImage.sprite = seriesBg[index % seriesBg.Length];
            HandleSeriesButtons(index, mostAchieved);
        }

        /// <summary>
        /// Fills the cup panel and switches to it from the quick race panel. Both check marks are
        /// hidden, so SetCupCompletion must be called afterwards to show progress.
        /// </summary>
        public void SetCup(Cup cup, int index, int total, int mostAchieved, string trackName, int laps, Sprite trackSprite, int recommendedCC, int minimumCC, int bestCC, int energyCost)
        {
            // A positive minimumCC takes precedence over recommendedCC. For example, minimumCC 200
            // with bestCC 150 gives the not-met colour and shows the warning.
            if (minimumCC > 0)
            {
                // The condition is always true inside this branch, so the label is shown.
                cupRecommendedCC.gameObject.SetActive(minimumCC > 0);
                cupRecommendedCC.text = $"<b>{Localization.Get("minimum_cc")}: {minimumCC}</b>\n{Localization.Get("current_cc")}{bestCC}";
                cupRecommendedCC.color = bestCC < minimumCC ? notMetRequirements : metRequirements;
                cupRecommendedCCWarning.SetActive(bestCC < minimumCC);
            }
            else
            {
                // When recommendedCC is also 0 or less, the label is hidden, although its text and
                // colour are still updated. With bestCC 0 or more, the warning then stays off.
                cupRecommendedCC.gameObject.SetActive(recommendedCC > 0);
                cupRecommendedCC.text = $"<b>{Localization.Get("recommended_cc")}: {recommendedCC}</b>\n{Localization.Get("current_cc")}{bestCC}";
                cupRecommendedCC.color = bestCC < recommendedCC ? notMetRequirements : metRequirements;
                cupRecommendedCCWarning.SetActive(bestCC < recommendedCC);
            }
            
            // Shown as a deduction: an energy cost of 5 becomes "-5".
            cupRaceEnergyCost.text = $"-{energyCost}";

            // index is zero-based, so index 0 of 4 cups displays "1/4".
            cupIndexTotal.text = $"{index + 1}/{total}";
            cupName.text = Localization.Get(cup.Id);
            btnStartCup.gameObject.SetActive(true);
            regularRewardsGrid.gameObject.SetActive(true);
            regularCheck.gameObject.SetActive(false);
            flawlessRewardsGrid.gameObject.SetActive(true);
            // Nothing in this class turns flawlessCheck back on. SetCupCompletion only controls
            // the regular check.
            flawlessCheck.gameObject.SetActive(false);

            trackInfoText.text = $"{trackName}\nLaps: {laps}";
            trackImage.sprite = trackSprite;

            // Resetting to 1 first makes each punch start from the normal size, even if a previous
            // punch is still running. The punch adds 0.2 on each axis for 0.4 s, with vibrato 5
            // and elasticity 1.
            cupNameRect.localScale = Vector3.one;
            cupNameRect.DOPunchScale(new Vector3(0.2f, 0.2f, 0.2f), 0.4f, 5, 1); 
            
            // The two panels are mutually exclusive, and SetQuickRace swaps them the other way.
            cupPanel.SetActive(true);
            quickRacePanel.SetActive(false);

            HandleCupButtons(index, mostAchieved);
        }

        /// <summary>
        /// Only the quick race panel's texts and panel visibility change. The pins are not touched,
        /// because their highlight comes from the click handlers.
        /// </summary>
        public void SetQuickRace(int energyCost)
        {
            quickRaceTitle.text = Localization.Get("quick_race");
            quickRaceDescription.text = Localization.Get("quick_race_description");
            quickRaceEnergyCost.text = $"-{energyCost}";
            
            cupPanel.SetActive(false);
            quickRacePanel.SetActive(true);
        }

        /// <summary>
        /// Any of One, Two or Three stars shows the same regular check, and every other value hides
        /// it.
        /// </summary>
        public void SetCupCompletion(CupStars stars)
        {
            switch (stars)
            {
                case CupStars.Three:
                    regularCheck.gameObject.SetActive(true);
                    break;
                case CupStars.Two:
                    regularCheck.gameObject.SetActive(true);
                    break;
                case CupStars.One:
                    regularCheck.gameObject.SetActive(true);
                    break;
                default:
                    regularCheck.gameObject.SetActive(false);
                    break;
            }
        }

        /// <summary>
        /// Hiding the rewards also hides the check, so it is not left visible on its own. Showing
        /// them does not restore the check, so SetCupCompletion is needed again.
        /// </summary>
        public void SetRegularRewardsVisible(bool visible)
        {
            regularLabel.gameObject.SetActive(visible);
            regularRewardsGrid.gameObject.SetActive(visible);
            if(!visible) regularCheck.gameObject.SetActive(false);
        }

        /// <summary>
        /// Same pattern as the regular rewards, applied to the flawless label, grid and check.
        /// </summary>
        public void SetFlawlessRewardsVisible(bool visible)
        {
            flawlessLabel.gameObject.SetActive(visible);
            flawlessRewardsGrid.gameObject.SetActive(visible);
            if(!visible) flawlessCheck.gameObject.SetActive(false);
        }

        /// <summary>
        /// With index 2 and mostAchieved 2 the next arrow is disabled. The previous arrow is
        /// disabled only at index 0.
        /// </summary>
        private void HandleCupButtons(int index, int mostAchieved)
        {
            cupSelectNextButton.interactable = index < mostAchieved;
            cupSelectPreviousButton.interactable = index > 0;
        }

        /// <summary>
        /// Uses the same rule as the cup arrows, applied to the series arrows.
        /// </summary>
        private void HandleSeriesButtons(int index, int mostAchieved)
        {
            seriesSelectNextButton.interactable = index < mostAchieved;
            seriesSelectPreviousButton.interactable = index > 0;
        }

        /// <summary>
        /// Drops the subscribers of the start, quick race and pin events. The navigation events are
        /// left as they are.
        /// </summary>
        private void OnDestroy()
        {
            StartCupAction = null;
            QuickRaceAction = null;
            OnSimpleCupCallback = null;
            OnSpecialCupCallback = null;
            OnQuickRaceCallback = null;
        }

        /// <summary>
        /// Nothing in this class calls these handlers. Each one only forwards the click to its
        /// event.
        /// </summary>
        public void OnStartCupClick()
        {
            StartCupAction?.Invoke();
        }

        public void OnQuickRaceButton()
        {
            QuickRaceAction?.Invoke();
        }

        /// <summary>
        /// Delegates directly to the TutorialHand and does nothing else on this view.
        /// </summary>
        public void ShowTutorialHand()
        {
            tutorialHand.Show();
        }

        public void OnNextCupClick()
        {
            OnNextCupAction?.Invoke();
        }

        public void OnPreviousCupClick()
        {
            OnPreviousCupAction?.Invoke();
        }

        public void OnNextSeriesClick()
        {
            OnNextSeriesAction?.Invoke();
        }

        public void OnPreviousSeriesClick()
        {
            OnPreviousSeriesAction?.Invoke();
        }

        /// <summary>
        /// The highlight is updated before the callback, so a listener that reads the pins sees
        /// quick race selected.
        /// </summary>
        public void OnQuickRaceClick()
        {
            HandlePins(true, false, false);
            OnQuickRaceCallback?.Invoke();
        }

        /// <summary>
        /// Selects only the simple cup pin, then notifies listeners.
        /// </summary>
        public void OnSimpleCupClick()
        {
            HandlePins(false, true, false);
            OnSimpleCupCallback?.Invoke();
        }

        /// <summary>
        /// Selects only the special cup pin, then notifies listeners.
        /// </summary>
        public void OnSpecialCupClick()
        {
            HandlePins(false, false, true);
            OnSpecialCupCallback?.Invoke();
        }

        /// <summary>
        /// Every caller passes exactly one true flag, so at most one pin shows its selected marker
        /// and colour. The other two get notSelectedPin.
        /// </summary>
        private void HandlePins(bool isQuickRaceSelected, bool isSimpleCupSelected, bool isSpecialCupSelected)
        {
            quickRaceSelected.SetActive(isQuickRaceSelected);
            quickRaceIcon.color = isQuickRaceSelected ? selectedPin : notSelectedPin;
            quickRaceText.color = isQuickRaceSelected ? selectedPin : notSelectedPin;
            
            simpleCupSelected.SetActive(isSimpleCupSelected);
            simpleCupIcon.color = isSimpleCupSelected ? selectedPin : notSelectedPin;
            simpleCupText.color = isSimpleCupSelected ? selectedPin : notSelectedPin;
            
            specialCupSelected.SetActive(isSpecialCupSelected);
            specialCupIcon.color = isSpecialCupSelected ? selectedPin : notSelectedPin;
            specialCupText.color = isSpecialCupSelected ? selectedPin : notSelectedPin;
        }
    }
}
