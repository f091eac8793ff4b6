// Stand-in for DOTween 1.2 (DG.Tweening.Tween): the base of tweeners and sequences, with delay, loops, callbacks and kill.
using UnityEngine;

namespace DG.Tweening
{
    public abstract class Tween
    {
        internal object id;
        internal object target;
        internal float delay;
        internal float duration;
        internal int loops = 1;
        internal Ease easeType = Ease.OutQuad;
        internal TweenCallback onPlay;
        internal TweenCallback onComplete;
        internal bool active = true;
        internal bool isComplete;
        internal bool isSequenced;
        bool startupDone;
        float elapsedDelay;
        float position;
        int completedLoops;

        internal float FullDuration => duration * (loops < 0 ? 1 : loops);

        // Advances a top-level tween by a frame: first its delay, then its timeline.
        internal void Update(float deltaTime)
        {
            // Safe mode, as DOTween's default: a tween whose target was destroyed is killed.
            if (target is Object o && !o)
            {
                active = false;
                return;
            }
            if (elapsedDelay < delay)
            {
                elapsedDelay += deltaTime;
                if (elapsedDelay < delay) return;
                deltaTime = elapsedDelay - delay;
            }
            Goto(position + deltaTime, true);
        }

        // Moves to a position on the timeline (after the delay, all loops), applying the values it reaches.
        // Without callbacks (as a kill with complete) the callbacks inside sequences are skipped; OnComplete still fires.
        internal void Goto(float to, bool withCallbacks)
        {
            if (!startupDone)
            {
                startupDone = true;
                Startup();
                Fire(onPlay);
            }
            position = to;
            bool done = loops >= 0 && position >= duration * loops;
            int loop = done ? loops - 1 : duration > 0 ? (int)(position / duration) : 0;
            while (completedLoops < loop)
            {
                Apply(duration, withCallbacks);
                Rewind();
                completedLoops++;
            }
            Apply(done ? duration : position - loop * duration, withCallbacks);
            if (done && !isComplete)
            {
                isComplete = true;
                Fire(onComplete);
            }
        }

        // As in DOTween's safe mode, an error in a callback is logged and the tweens go on.
        internal static void Fire(TweenCallback callback)
        {
            try
            {
                callback?.Invoke();
            }
            catch (System.Exception e)
            {
                Debug.LogWarning("An error inside a tween callback was taken care of: " + e);
            }
        }

        // Back to the start of a loop; a sequence also restarts its parts.
        internal virtual void Rewind() { }

        internal void Restart()
        {
            isComplete = false;
            position = 0;
            completedLoops = 0;
            Rewind();
        }

        internal abstract void Startup();
        internal abstract void Apply(float loopPosition, bool withCallbacks);
    }

    public delegate void TweenCallback();
}
