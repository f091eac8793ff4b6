/*
 * Fades a panel and its backdrop in when the object starts and out on request, using DOTween.
 */
using System;
using BRIBEVEL.Kart.Client.UI.Framework;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace BRIBEVEL.Kart.Client.UI.Framework
{
    public class AnimatedViewUi : MonoBehaviour
    {
        private const float duration = 0.2f;

        [SerializeField] protected CanvasGroup mainUi;
        [SerializeField] private Image backgroundUi;

        private void Start()
        {
            FadeIn();
        }

        public void FadeIn()
        {
            // Without either reference no tween runs and the panel stays as it is.
            if (mainUi == null || backgroundUi == null)
            {
                return;
            }

            // The backdrop jumps to 0.25 alpha and eases to 0.75 over 0.2 s, while the panel waits
            // 0.1 s and then fades in over 0.1 s, so both finish together.
            var color = backgroundUi.color;
            color.a = 0.25f;
            backgroundUi.color = color;
            mainUi.alpha = 0;
            backgroundUi.DOFade(0.75f, duration).SetEase(Ease.OutCubic);
            mainUi.DOFade(1f, 0.1f).SetDelay(0.1f).SetEase(Ease.InCubic);
        }

        public void FadeOut(Action callback)
        {
            // The callback still runs when a reference is missing, so the caller's close flow goes
            // on without the animation.
            if (mainUi == null || backgroundUi == null)
            {
                callback();
                return;
            }

            backgroundUi.DOFade(0f, 0.1f).SetEase(Ease.InSine);
            // Only the panel's tween carries the callback, and both tweens last 0.1 s, so the
            // backdrop is also faded when it fires.
            mainUi.DOFade(0, 0.1f).SetEase(Ease.InSine).OnComplete(callback.Invoke);
        }
    }
}
