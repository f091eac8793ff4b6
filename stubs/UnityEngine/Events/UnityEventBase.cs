// Stand-in for UnityEngine.Events.UnityEventBase (Unity 2018/2019): the listeners, called in the order added.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    [Serializable]
    public abstract class UnityEventBase
    {
        readonly List<Delegate> m_Calls = new List<Delegate>();

        protected void AddCall(Delegate call) { m_Calls.Add(call); }

        // A listener added or removed while the event runs takes effect from the next Invoke.
        protected Delegate[] PrepareInvoke() { return m_Calls.ToArray(); }
    }
}
