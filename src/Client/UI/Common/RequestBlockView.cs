/*
 * Overlay view that shows one of two backgrounds, opaque or transparent, plus an optional message
 * label.
 */
using BRIBEVEL.Kart.Client.UI.Framework;
using UnityEngine;
using UnityEngine.UI;

namespace BRIBEVEL.Kart.Client.UI.Common
{
    public class RequestBlockView : AnimatedViewUi
    {
        [SerializeField]
        private Text label;
        [SerializeField]
        private RectTransform bgOpaque;
        [SerializeField]
        private RectTransform bgTransparent;

        public void Setup(string text, bool opaque)
        {        
            bgOpaque.gameObject.SetActive(opaque);
            bgTransparent.gameObject.SetActive(!opaque);
            // Null, empty or whitespace-only text hides the label instead of showing a blank one.
            label.gameObject.SetActive(!string.IsNullOrWhiteSpace(text));
            label.text = text;
        }
    }
}
