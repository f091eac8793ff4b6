using System;
using BRIBEVEL.Kart.Client.UI.Framework;
using UnityEngine;
using UnityEngine.UI;

namespace BRIBEVEL.Kart.Client.UI.Tutorial
{
    /// <summary>
    /// A dim layer over the whole screen with a hole over one target. The dim layer swallows taps;
    /// the relay button fills the hole, so only a tap on the target gets through.
    /// </summary>
    public class RelayOverlayPanel : AnimatedViewUi
    {
        public enum Shape
        {
            Default,
            Rectangle
        }

        [SerializeField] private Button relayButton;
        [SerializeField] private GameObject defaultHole;
        [SerializeField] private GameObject rectangleHole;

        private RectTransform target;
        private readonly Vector3[] targetCorners = new Vector3[4];

        public void Setup(RectTransform relayTarget, Shape shape, Action relay)
        {
            target = relayTarget;
            defaultHole.SetActive(shape == Shape.Default);
            rectangleHole.SetActive(shape == Shape.Rectangle);
            relayButton.onClick.AddListener(() => relay());
            FollowTarget();
        }

        private void LateUpdate()
        {
            FollowTarget();
        }

        /// <summary>
        /// Keeps the hole over the target while the target moves, centred and of the same size.
        /// </summary>
        private void FollowTarget()
        {
            if (target == null)
            {
                return;
            }

            var hole = relayButton.GetComponent<RectTransform>();
            target.GetWorldCorners(targetCorners);
            hole.position = (targetCorners[0] + targetCorners[2]) * 0.5f;
            hole.sizeDelta = target.rect.size;
        }
    }
}
