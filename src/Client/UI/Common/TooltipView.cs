/*
 * Tooltip view with title, subtitle and body labels. It exposes its main UI rect for positioning
 * and runs a five-second timer that then calls a close callback.
 */
using System.Collections;
using BRIBEVEL.Kart.Client.UI.Framework;
using UnityEngine;
using UnityEngine.UI;

namespace BRIBEVEL.Kart.Client.UI.Common
{
    public class TooltipView : AnimatedViewUi
    {
        [SerializeField]
        private Text titleLabel;
        [SerializeField]
        private Text subtitleLabel;
        [SerializeField]
        private Text textLabel;

        public RectTransform ViewUi => mainUi.GetComponent<RectTransform>();

        public void SetTitle(string title)
        {
            titleLabel.text = title;
        }

        public void SetSubtitle(string subtitle)
        {
            subtitleLabel.text = subtitle;
        }

        public void SetText(string text)
        {
            textLabel.text = text;
        }

        public void StartAutoClose(System.Action callback)
        {
            // The coroutine is started by name, so renaming DelayedAutoClose breaks this call at
            // runtime with no compile error.
            StartCoroutine("DelayedAutoClose",callback);
        }

        private IEnumerator DelayedAutoClose(System.Action callback)
        {
            yield return new WaitForSeconds(5.0f);
            callback();
        }
    }
}
