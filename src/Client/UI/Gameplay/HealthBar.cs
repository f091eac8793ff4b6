/*
 * Shows two fill bars driven by 0–100 percentages, one for the current value and one for the full
 * value, and starts both empty.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BRIBEVEL.Kart.Client.UI.Gameplay
{
    public class HealthBar : MonoBehaviour
    {
        [SerializeField] private Image slider;
        [SerializeField] private Image fullSlider;

        private void Start()
        {
            slider.fillAmount = 0;
            fullSlider.fillAmount = 0;
        }

        public void SetPercentage(float percentage)
        {
            // Converts a percentage to a fill fraction: 45 becomes 0.45. Unity clamps fillAmount
            // to 0–1.
            slider.fillAmount = percentage / 100;
        }

        public void SetFullPercentage(float percentage)
        {
            fullSlider.fillAmount = percentage / 100;
        }
    }
}
