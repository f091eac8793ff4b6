// Stand-in for DOTween 1.2's UI module (DG.Tweening.DOTweenModuleUI): the CanvasGroup and Image tweens the game calls.
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class DOTweenModuleUI
    {
        public static TweenerCore<float, float, FloatOptions> DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return ShortcutExtensions.To<float, float, FloatOptions>(target, duration, () =>
            {
                float from = target.alpha;
                return r => target.alpha = from + (endValue - from) * r;
            });
        }

        public static TweenerCore<Color, Color, ColorOptions> DOFade(this Image target, float endValue, float duration)
        {
            return ShortcutExtensions.To<Color, Color, ColorOptions>(target, duration, () =>
            {
                float from = target.color.a;
                return r =>
                {
                    Color c = target.color;
                    c.a = from + (endValue - from) * r;
                    target.color = c;
                };
            });
        }

        public static TweenerCore<Color, Color, ColorOptions> DOColor(this Image target, Color endValue, float duration)
        {
            return ShortcutExtensions.To<Color, Color, ColorOptions>(target, duration, () =>
            {
                Color from = target.color;
                return r => target.color = Color.LerpUnclamped(from, endValue, r);
            });
        }
    }
}
