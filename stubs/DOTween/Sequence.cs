// Stand-in for DOTween 1.2 (DG.Tweening.Sequence): tweens and callbacks placed on one timeline.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
    public sealed class Sequence : Tween
    {
        class Item
        {
            public float at;
            public Tween tween;
            public TweenCallback callback;
            public bool fired;
        }

        List<Item> items = new List<Item>();
        internal float lastInsertTime;

        internal Sequence() { easeType = Ease.Linear; }

        internal void DoInsert(float at, Tween tween)
        {
            // A nested tween's delay becomes part of its place; it is driven by the sequence from now on.
            tween.isSequenced = true;
            if (tween.loops < 0) tween.loops = 1;
            at += tween.delay;
            tween.delay = 0;
            lastInsertTime = at;
            items.Add(new Item { at = at, tween = tween });
            duration = Mathf.Max(duration, at + tween.FullDuration);
        }

        internal void DoInsertCallback(float at, TweenCallback callback)
        {
            lastInsertTime = at;
            items.Add(new Item { at = at, callback = callback });
            duration = Mathf.Max(duration, at);
        }

        internal override void Startup() { items = items.OrderBy(i => i.at).ToList(); }

        /// <summary>
        /// Positions pass to the parts unchanged, so SetEase on a sequence does nothing here, while
        /// DOTween eases a sequence's whole timeline.
        /// </summary>
        internal override void Apply(float loopPosition, bool withCallbacks)
        {
            foreach (var item in items)
            {
                if (loopPosition < item.at) continue;
                if (item.callback != null)
                {
                    if (item.fired) continue;
                    item.fired = true;
                    if (withCallbacks) Fire(item.callback);
                }
                else if (item.tween.active && !item.tween.isComplete)
                {
                    item.tween.Goto(Mathf.Min(loopPosition - item.at, item.tween.FullDuration), withCallbacks);
                }
            }
        }

        internal override void Rewind()
        {
            foreach (var item in items)
            {
                item.fired = false;
                item.tween?.Restart();
            }
        }
    }
}
