/*
 * Turns the game mode menu's three button clicks into events and passes each mode's active and
 * ongoing state to its cell.
 */
using System;
using UnityEngine;

namespace BRIBEVEL.Kart.Client.UI.GameModes
{
    public class GameModesView : MonoBehaviour
    {
        public event Action StoryButtonClicked;
        public event Action EventsButtonClicked;
        public event Action RankedButtonClicked;

        [SerializeField] private GameModeCellView storyButton;
        [SerializeField] private GameModeCellView eventsButton;
        [SerializeField] private GameModeCellView rankedButton;

        #region UI Callbacks

        /// <summary>
        /// Called from the UI button. With no subscriber the click does nothing.
        /// </summary>
        public void OnStoryButton()
        {
            StoryButtonClicked?.Invoke();
        }

        public void OnEventsButton()
        {
            EventsButtonClicked?.Invoke();
        }

        public void OnRankedButton()
        {
            RankedButtonClicked?.Invoke();
        }

        #endregion
        
        /// <summary>
        /// Active is inverted into the cell's locked flag, so an inactive mode shows its lock
        /// button.
        /// </summary>
        public void SetStoryButtonStatus(bool active , bool onGoing)
        {
            storyButton.SetupButtons(onGoing, !active);
        }

        public void SetEventsButtonStatus(bool active, bool onGoing)
        {
            eventsButton.SetupButtons(onGoing ,!active);
        }
        public void SetRankedButtonStatus(bool active, bool onGoing)
        {
            rankedButton.SetupButtons(onGoing, !active);
        }
    }
}
