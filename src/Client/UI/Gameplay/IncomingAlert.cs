/*
 * Shows an alert icon with the incoming item's sprite and slides it sideways inside a panel to
 * follow the player's position across the track.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BRIBEVEL.Kart.Client.UI.Gameplay
{
    public class IncomingAlert : MonoBehaviour
    {
        [SerializeField] private GameObject alertPanel;
        [SerializeField] private GameObject alertImage;
        [SerializeField] private Image alertThumbnail;
        /// <summary>
        /// Panel width read once at Start; later size changes are not picked up.
        /// </summary>
        private float rectWidth;

        private void Start()
        {
            HideIncomingAlert();
            rectWidth = alertPanel.GetComponent<RectTransform>().rect.width;
        }

        /// <summary>
        /// Maps 0 to the right half-width edge and 1 to the left one: with width 400 and position
        /// 0.25, the target is 300 − 200 = 100. Each call moves only a deltaTime share of the
        /// remaining gap, so the icon eases toward the target instead of jumping.
        /// </summary>
        public void AdaptPositionOfAlert(float positionRelative)
        {
            var destination = rectWidth * (1f - positionRelative) - rectWidth / 2f;
            var rectTransform = alertImage.GetComponent<RectTransform>();
            var move = (destination - rectTransform.localPosition.x) * Time.deltaTime;
            rectTransform.localPosition += new Vector3(move, 0);
        }

        public void ShowIncomingAlert(Sprite incomingImage)
        {
            alertImage.SetActive(true);
            alertThumbnail.sprite = incomingImage;
        }

        public void HideIncomingAlert()
        {
            alertImage.SetActive(false);
        }
    }
}
