// Stand-in for DOTween 1.2 (DG.Tweening.ShortcutExtensions, RotateMode): the Transform tweens the game calls.
using System;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    public enum RotateMode { Fast, FastBeyond360 }

    public static class ShortcutExtensions
    {
        /// <summary>
        /// DOMove, DOMoveX and DOLocalMoveY take no snapping argument here, while DOTween's have an
        /// optional one that snaps the values to integers.
        /// </summary>
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return To<Vector3, Vector3, VectorOptions>(target, duration, () =>
            {
                Vector3 from = target.position;
                return r => target.position = Vector3.LerpUnclamped(from, endValue, r);
            });
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMoveX(this Transform target, float endValue, float duration)
        {
            return To<Vector3, Vector3, VectorOptions>(target, duration, () =>
            {
                float from = target.position.x;
                return r =>
                {
                    Vector3 p = target.position;
                    target.position = new Vector3(from + (endValue - from) * r, p.y, p.z);
                };
            });
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return To<Vector3, Vector3, VectorOptions>(target, duration, () =>
            {
                float from = target.localPosition.y;
                return r =>
                {
                    Vector3 p = target.localPosition;
                    target.localPosition = new Vector3(p.x, from + (endValue - from) * r, p.z);
                };
            });
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return To<Vector3, Vector3, VectorOptions>(target, duration, () =>
            {
                Vector3 from = target.localScale;
                return r => target.localScale = Vector3.LerpUnclamped(from, endValue, r);
            });
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        // Fast takes the shortest way to the end rotation; FastBeyond360 turns through the euler angles as given, past 360.
        public static TweenerCore<Quaternion, Vector3, QuaternionOptions> DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return To<Quaternion, Vector3, QuaternionOptions>(target, duration, () =>
            {
                Quaternion fromRotation = target.localRotation;
                Vector3 from = target.localEulerAngles;
                if (mode == RotateMode.Fast) return r => target.localRotation = Quaternion.Slerp(fromRotation, Quaternion.Euler(endValue), r);
                return r => target.localRotation = Quaternion.Euler(Vector3.LerpUnclamped(from, endValue, r));
            });
        }

        // Shakes the scale towards the punch and back, vibrato times, each swing smaller; elasticity scales the swings back past the start.
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            // The punch here is a damped sine of the eased ratio, while DOTween builds a punch
            // from a series of waypoints, so the values in between differ.
            return To<Vector3, Vector3, VectorOptions>(target, duration, () =>
            {
                Vector3 from = target.localScale;
                return r =>
                {
                    float swing = Mathf.Sin(Mathf.Clamp01(r) * vibrato * Mathf.PI) * (1f - Mathf.Clamp01(r));
                    target.localScale = from + punch * (swing < 0f ? swing * elasticity : swing);
                };
            });
        }

        internal static TweenerCore<T1, T2, TPlugOptions> To<T1, T2, TPlugOptions>(object target, float duration, Func<Action<float>> plug)
            where TPlugOptions : struct, IPlugOptions
        {
            var tween = new TweenerCore<T1, T2, TPlugOptions> { target = target, duration = duration, plug = plug };
            DOTween.Add(tween);
            return tween;
        }
    }
}
