 /*
  * Pulses a CanvasGroup's alpha above baseValue during half of each sine cycle.
  */
 using UnityEngine;

namespace BRIBEVEL.Kart.Client.UI.Common
{
    [RequireComponent(typeof(CanvasGroup))]
    public class AlphaGroup : MonoBehaviour
    {
        [SerializeField]
        private float baseValue = 1f;
        [SerializeField] private float amplitude = 0.5f;
        [SerializeField] private float frequency = 1f;

        private CanvasGroup canvasGroup;

        private void Awake()
        {
            canvasGroup = GetComponent<CanvasGroup>();
        }

        private void Update()
        {
            // Max clamps the negative half-wave to 0, so with the defaults alpha climbs from 1 to
            // 1.5 and back within a second, then rests at 1 for a second.
            canvasGroup.alpha = baseValue + Mathf.Max(0, Mathf.Sin(Time.fixedTime * Mathf.PI * frequency) * amplitude);
        }
    }
}
