/*
 * Shows the current cup and track before a race: cup name, track progress, recommended cc, track
 * image and a grid of first-place reward items. The owner toggles the exit, start and fix buttons
 * and fills the labels through the setters. Each button's click handler raises a UnityEvent wired
 * in the inspector, so the race logic lives outside this view.
 */
using BRIBEVEL.Kart.Client.UI.Common;
using BRIBEVEL.Kart.Utils;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace BRIBEVEL.Kart.Client.UI.GameModes
{
    public class CupTrackInfoView : MonoBehaviour
    {
        [SerializeField]
        private Button exitButton;
        
        [SerializeField]
        private Button startButton;
        
        [SerializeField]
        private Button fixButton;

        [SerializeField]
        private Text cupRecommendedCCLabel;

        [SerializeField]
        private Text cupNameLabel;

        [SerializeField]
        private Text cupCurrentTrackNumberLabel;

        [SerializeField]
        private Text cupTotalTracksLabel;

        [SerializeField]
        private Text cupRacesLabel;

        [SerializeField]
        private Image trackImage;

        [SerializeField]
        private Text trackNameLabel;

        [SerializeField]
        private Text trackFirstPlaceRewardsLabel;

        [SerializeField]
        private ScrollableCellGrid itemGrid;

        [SerializeField]
        private UnityEvent onStartButtonClicked;

        [SerializeField]
        private UnityEvent onExitButtonClicked;

        [SerializeField]
        private UnityEvent onFixButtonClicked;

        #region Setters

        /// <summary>
        /// Exposes the grid as a cell collection, and its content transform, so a controller can
        /// create reward cells inside it.
        /// </summary>
        public CellCollectionView CellCollection => itemGrid;
        public Transform GridContent => itemGrid.Content;

        /// <summary>
        /// Enabling here shows or hides the whole button object rather than making it
        /// non-interactable.
        /// </summary>
        public void SetExitButtonEnabled(bool isEnabled)
        {
            exitButton.gameObject.SetActive(isEnabled);
        }

        public void SetStartButtonEnabled(bool isEnabled)
        {
            startButton.gameObject.SetActive(isEnabled);
        }

        public void SetFixButtonEnabled(bool isEnabled) 
        {
            fixButton.gameObject.SetActive(isEnabled);
        }

        public void SetTrack(string trackName, Sprite trackThumbnail)
        {
            trackImage.sprite = trackThumbnail;
            trackNameLabel.text = trackName;
            trackFirstPlaceRewardsLabel.text = Localization.Get("track_first_place_rewards");
        }
        
        /// <summary>
        /// For currentTrack 2, totalTracks 4 and recommendedCC 150, the labels read "2", "/4" and
        /// the localized recommended-cc text followed by ": 150".
        /// </summary>
        public void SetCup(string cupName, int currentTrack, int totalTracks, int recommendedCC)
        {
            cupNameLabel.text = cupName;
            cupCurrentTrackNumberLabel.text = currentTrack.ToString();
            cupTotalTracksLabel.text = string.Format("/{0}", totalTracks);
            cupRacesLabel.text = Localization.Get("races_text");
            cupRecommendedCCLabel.text = string.Format("{0}: {1}", Localization.Get("recommended_cc"), recommendedCC);
        }

        #endregion

        public void StartButtonClicked()
        {
            // Null-conditional, so an unassigned event does nothing.
            onStartButtonClicked?.Invoke();
        }

        public void ExitButtonClicked()
        {
            onExitButtonClicked?.Invoke();
        }

        public void FixButtonClicked()
        {
            onFixButtonClicked?.Invoke();
        }
    }
}
