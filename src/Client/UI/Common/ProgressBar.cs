/*
 * Sets a bar's width from a progress value between 0 and 1, mapped linearly from minSize to
 * maxSize, and keeps the height read in Awake.
 */
using UnityEngine;

namespace BRIBEVEL.Kart.Client.UI.Common
{
    public class ProgressBar : MonoBehaviour
    {
        [SerializeField] private RectTransform progressObject;
        [SerializeField] private float minSize;
        [SerializeField] private float maxSize;
        [Range(0.0f, 1.0f)]
        [SerializeField] private float progress;

        private float initialHeight;

        private void Awake()
        {
            initialHeight = progressObject.rect.height;
        }

        public void SetProgress(float p)
        {
            progress = Mathf.Clamp01(p);
            
            // A progress of exactly zero gives zero width, not minSize. With min 20, max 220 and
            // progress 0.5, the width is 20 + 200 × 0.5 = 120.
            if (Mathf.Approximately(progress, 0.0f))
            {
                progressObject.sizeDelta = new Vector2(0, initialHeight);
                return;
            }

            float width = minSize + ((maxSize - minSize)*progress);
            progressObject.sizeDelta = new Vector2(width,initialHeight);
        }
    }
}
