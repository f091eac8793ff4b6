/*
 * Drives the first Slider found on this object or its children from a percentage, so 75 sets the
 * value to 0.75.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BRIBEVEL.Kart.Client.UI.Common
{
    public class SimpleProgressBar : MonoBehaviour
    {
        private Slider slider;

        private void Awake()
        {
            slider = gameObject.GetComponentInChildren<Slider>();
        }

        public void SetPercentage(float percentage)
        {
            slider.value = percentage / 100;
        }
    }
}
