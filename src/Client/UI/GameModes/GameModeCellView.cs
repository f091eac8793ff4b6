/*
 * Sets which of a game mode cell's three buttons is shown and whether its frame can be clicked.
 */
using BRIBEVEL.Kart.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace BRIBEVEL.Kart.Client.UI.GameModes
{
    public class GameModeCellView : MonoBehaviour
    {
        [SerializeField] private Button cellFrameButton;
        [SerializeField] private GameObject startButton;
        [SerializeField] private GameObject continueButton;
        [SerializeField] private GameObject lockedButton;

        /// <summary>
        /// Locked wins over onGoing: a locked cell shows only the lock button. Otherwise the cell
        /// shows continue when the mode is ongoing and start when it is not.
        /// </summary>
        public void SetupButtons(bool onGoing, bool locked)
        {
            cellFrameButton.interactable = !locked;
            startButton.SetActive(!onGoing && !locked);
            continueButton.SetActive(onGoing && !locked);
            lockedButton.SetActive(locked);
        }
    }
}
