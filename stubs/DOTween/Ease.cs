// Stand-in for DOTween 1.2 (DG.Tweening.Ease and its EaseManager): the ease curves the game uses, with DOTween's default overshoot and amplitude.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease
    {
        /// <summary>
        /// Only these eases exist here; DOTween's Ease has many more, such as OutSine, InOutCubic
        /// and the Bounce curves.
        /// </summary>
        Linear, InSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, OutBack, OutElastic, InOutElastic
    }

    static class EaseManager
    {
        const float Overshoot = 1.70158f;
        const float TwoPi = Mathf.PI * 2f;

        /// <summary>
        /// Overshoot and period stay at DOTween's defaults here; DOTween lets SetEase change them
        /// per tween.
        /// </summary>
        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1f - Mathf.Cos(t * Mathf.PI / 2f);
                case Ease.InOutSine: return -0.5f * (Mathf.Cos(Mathf.PI * t) - 1f);
                case Ease.InQuad: return t * t;
                case Ease.OutQuad: return -t * (t - 2f);
                case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : -0.5f * ((2f * t - 1f) * (2f * t - 3f) - 1f);
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: return (t - 1f) * (t - 1f) * (t - 1f) + 1f;
                case Ease.OutBack: return (t - 1f) * (t - 1f) * ((Overshoot + 1f) * (t - 1f) + Overshoot) + 1f;
                case Ease.OutElastic:
                {
                    if (t <= 0f || t >= 1f) return t <= 0f ? 0f : 1f;
                    const float period = 0.3f;
                    float s = period / TwoPi * MathF.Asin(1f / Overshoot);
                    return Overshoot * MathF.Pow(2f, -10f * t) * Mathf.Sin((t - s) * TwoPi / period) + 1f;
                }
                case Ease.InOutElastic:
                {
                    if (t <= 0f || t >= 1f) return t <= 0f ? 0f : 1f;
                    const float period = 0.45f;
                    float s = period / TwoPi * MathF.Asin(1f / Overshoot);
                    t = t * 2f - 1f;
                    float wave = Overshoot * Mathf.Sin((t - s) * TwoPi / period);
                    return t < 0f ? -0.5f * MathF.Pow(2f, 10f * t) * wave : 0.5f * MathF.Pow(2f, -10f * t) * wave + 1f;
                }
            }
            return t;
        }
    }
}
