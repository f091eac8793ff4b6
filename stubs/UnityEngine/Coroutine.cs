// Stand-in for UnityEngine.Coroutine and the yield instructions (WaitForSeconds, WaitForEndOfFrame, ...); run by EngineLoop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait { Frame, Seconds, EndOfFrame, Fixed, Routine, Operation }

        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal readonly string methodName;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal Wait wait;
        internal object waitOn;
        internal float resumeAt;
        internal int yieldFrame, yieldFixedStep;
        internal bool yieldAtEndOfFrame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            this.owner = owner;
            this.routine = routine;
            this.methodName = methodName;
            stack.Push(routine);
        }

        internal void Finish()
        {
            done = true;
            EngineLoop.coroutines.Remove(this);
        }

        internal bool Ready(EngineLoop.Phase phase)
        {
            switch (wait)
            {
                case Wait.EndOfFrame: return phase == EngineLoop.Phase.EndOfFrame && (Time.frameCount > yieldFrame || !yieldAtEndOfFrame);
                case Wait.Fixed: return phase == EngineLoop.Phase.Fixed && EngineLoop.fixedSteps > yieldFixedStep;
                case Wait.Routine: return phase == EngineLoop.Phase.Update && ((Coroutine)waitOn).done;
                case Wait.Operation: return phase == EngineLoop.Phase.Update && ((AsyncOperation)waitOn).isDone;
                case Wait.Seconds: return phase == EngineLoop.Phase.Update && Time.frameCount > yieldFrame && Time.time >= resumeAt;
                default: return phase == EngineLoop.Phase.Update && Time.frameCount > yieldFrame;
            }
        }

        // Runs the routine (and the routines it yields) to its next wait.
        internal void Step()
        {
            while (!done)
            {
                if (stack.Count == 0)
                {
                    Finish();
                    return;
                }
                IEnumerator top = stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish();
                    return;
                }
                if (done) return;
                if (!more)
                {
                    stack.Pop();
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested)
                {
                    stack.Push(nested);
                    continue;
                }
                waitOn = y;
                yieldFrame = Time.frameCount;
                yieldFixedStep = EngineLoop.fixedSteps;
                yieldAtEndOfFrame = EngineLoop.phase == EngineLoop.Phase.EndOfFrame;
                if (y is WaitForSeconds s)
                {
                    wait = Wait.Seconds;
                    resumeAt = Time.time + s.m_Seconds;
                }
                else if (y is WaitForEndOfFrame) wait = Wait.EndOfFrame;
                else if (y is WaitForFixedUpdate) wait = Wait.Fixed;
                else if (y is Coroutine c)
                {
                    if (c.done) continue;
                    wait = Wait.Routine;
                }
                else if (y is AsyncOperation) wait = Wait.Operation;
                else wait = Wait.Frame;
                return;
            }
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    // Done on a later frame than it was started; `completed` fires once (at once for a late subscriber).
    public class AsyncOperation : YieldInstruction
    {
        Action<AsyncOperation> m_Completed;

        public bool isDone { get; private set; }
        /// <summary>
        /// The progress here is 0 until the operation is done and then 1, while Unity reports
        /// values in between as the operation advances.
        /// </summary>
        public float progress => isDone ? 1f : 0f;
        public bool allowSceneActivation { get; set; } = true;

        public event Action<AsyncOperation> completed
        {
            add
            {
                if (isDone) value(this);
                else m_Completed += value;
            }
            remove { m_Completed -= value; }
        }

        // The operation completes on the first frame after this one on which ready() holds; then work runs.
        internal AsyncOperation Schedule(Func<bool> ready, Action work)
        {
            EngineLoop.operations.Add(new EngineLoop.Operation { op = this, ready = ready, work = work, frame = Time.frameCount });
            return this;
        }

        internal void Complete()
        {
            isDone = true;
            Action<AsyncOperation> c = m_Completed;
            m_Completed = null;
            c?.Invoke(this);
        }
    }
}
