using UnityEngine;
using UnityEngine.UI;

namespace BRIBEVEL.Kart.Client.UI.Tutorial
{
    /// <summary>
    /// A pointing hand, with an optional line of text, that stays over the control to tap.
    /// </summary>
    public class TutorialHand : MonoBehaviour
    {
        [SerializeField] private Text tutorialText;

        private RectTransform target;

        /// <summary>
        /// Moves the hand under parent, over target, and shows it.
        /// </summary>
        public void Setup(Transform parent, RectTransform target)
        {
            transform.SetParent(parent, false);
            this.target = target;
            FollowTarget();
            Show();
        }

        public void Show()
        {
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// An empty text hides the label.
        /// </summary>
        public void SetTutorialText(string text)
        {
            tutorialText.text = text;
            tutorialText.gameObject.SetActive(!string.IsNullOrEmpty(text));
        }

        private void LateUpdate()
        {
            FollowTarget();
        }

        private void FollowTarget()
        {
            if (target != null)
            {
                transform.position = target.position;
            }
        }
    }
}
