// Stand-in for DOTween 1.2 (DG.Tweening.Tweener, DG.Tweening.Core.TweenerCore): a tween of one value from its start to its end.
using System;
using DG.Tweening.Plugins.Options;

namespace DG.Tweening
{
    public abstract class Tweener : Tween
    {
        // Reads the start value and returns the setter for an eased ratio (0 to 1, beyond for overshooting eases).
        internal Func<Action<float>> plug;
        Action<float> setValue;

        internal override void Startup() { setValue = plug(); }

        internal override void Apply(float loopPosition, bool withCallbacks)
        {
            // A target destroyed while its tween runs in a sequence is left alone.
            if (target is UnityEngine.Object o && !o) return;
            setValue(EaseManager.Evaluate(easeType, duration > 0 ? loopPosition / duration : 1f));
        }
    }
}

namespace DG.Tweening.Core
{
    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct, IPlugOptions
    {
    }
}

namespace DG.Tweening.Plugins.Options
{
    public interface IPlugOptions { }
    public struct FloatOptions : IPlugOptions { }
    public struct VectorOptions : IPlugOptions { }
    public struct ColorOptions : IPlugOptions { }
    public struct QuaternionOptions : IPlugOptions { }
}
