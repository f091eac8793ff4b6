// Stand-in for UnityEngine.Events.UnityEvent (Unity 2018/2019): runtime listeners only.
using System;

namespace UnityEngine.Events
{
    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { AddCall(call); }

        public void Invoke()
        {
            foreach (Delegate call in PrepareInvoke()) ((UnityAction)call)();
        }
    }

    /// <summary>
    /// Unlike Unity's UnityEvent&lt;T0&gt;, this stub has no public AddListener.
    /// </summary>
    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void Invoke(T0 arg0)
        {
            foreach (Delegate call in PrepareInvoke()) ((UnityAction<T0>)call)(arg0);
        }
    }
}
