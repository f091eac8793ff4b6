using System;
using BRIBEVEL.Kart.Client.UI.Framework;
using UnityEngine;

namespace BRIBEVEL.Kart.Client.UI.Tutorial
{
    /// <summary>
    /// Tutorial overlay that lets only a tap on one target through and relays it to a callback.
    /// </summary>
    public class RelayOverlayViewController : CloseableViewController<RelayOverlayPanel>
    {
        private Action relayCallback;

        public RelayOverlayViewController(GameObject viewPrefab) : base(viewPrefab)
        {
        }

        /// <summary>
        /// A tap on the target closes the overlay, then runs relayCallback (which may be null).
        /// </summary>
        public void Setup(RectTransform relayTarget, Action relayCallback, RelayOverlayPanel.Shape shape)
        {
            this.relayCallback = () =>
            {
                Close();
                relayCallback?.Invoke();
            };
            View.Setup(relayTarget, shape, Relay);
        }

        /// <summary>
        /// Replaces what a tap does, closing included: the callback closes the overlay itself.
        /// </summary>
        public void SetCallback(Action callback)
        {
            relayCallback = callback;
        }

        private void Relay()
        {
            relayCallback?.Invoke();
        }

        public override void OnPresent()
        {
        }

        public override void OnDismiss()
        {
        }
    }
}
