/*
 * Shows and hides the tutorial guide's avatar, text box and background tap button.
 * HandleButtonClick raises ViewTouched, which TutorialController uses to advance the dialog.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BRIBEVEL.Kart.Client.Gameplay
{
    public class TutorialView : MonoBehaviour
    {
        [SerializeField] Button tutorialBackgroundButton;
        [SerializeField] GameObject tutorialAvatar;
        [SerializeField] GameObject tutorialTextBackground;
        [SerializeField] UnityEngine.UI.Text tutorialText;

        public event System.Action ViewTouched; // When the tutorial view is touched (used to trigger the change to next dialog in the tutorial)

        public void HandleButtonClick()
        {
            ViewTouched?.Invoke();
        }

        public void ShowMessageView(string message, bool backgroundButtonActive = true)
        {
            // With backgroundButtonActive false, the tap button is hidden, so the message cannot
            // be dismissed by a tap.
            this.tutorialBackgroundButton.gameObject.SetActive(backgroundButtonActive);
            this.tutorialAvatar.SetActive(true);
            SetText(message);
        }

        public void HideAll()
        {
            this.tutorialBackgroundButton.gameObject.SetActive(false);
            this.tutorialAvatar.SetActive(false);
            this.tutorialTextBackground.SetActive(false);
            // The text is cleared as well as hidden, and ShowMessageView turns the avatar and text
            // box back on.
            this.tutorialText.text = "";
        }

        void SetText(string message)
        {
            this.tutorialTextBackground.SetActive(true);
            tutorialText.text = message;
        }
    }

}
