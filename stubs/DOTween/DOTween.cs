// Stand-in for DOTween 1.2 (DG.Tweening.DOTween): the running tweens, advanced each frame by the player loop after the Update messages.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();

        static DOTween() { EngineLoop.Updated += () => Update(Time.deltaTime); }

        public static Sequence Sequence()
        {
            var sequence = new Sequence();
            Add(sequence);
            return sequence;
        }

        // Kills the tweens whose id or target is the given object, first sending them to their end if asked.
        public static int Kill(object targetOrId, bool complete = false)
        {
            int count = 0;
            foreach (var t in tweens.ToArray())
            {
                if (!t.active || t.isSequenced || !(Equals(t.id, targetOrId) || ReferenceEquals(t.target, targetOrId))) continue;
                if (complete && t.loops >= 0) t.Goto(t.FullDuration, false);
                t.active = false;
                count++;
            }
            tweens.RemoveAll(t => !t.active);
            return count;
        }

        internal static void Add(Tween tween)
        {
            tweens.Add(tween);
        }

        static void Update(float deltaTime)
        {
            foreach (var t in tweens.ToArray())
            {
                if (t.active && !t.isSequenced) t.Update(deltaTime);
            }
            tweens.RemoveAll(t => !t.active || t.isComplete || t.isSequenced);
        }
    }
}
