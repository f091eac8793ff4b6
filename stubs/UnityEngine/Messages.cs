// The engine's messages (Awake, Update, OnTriggerEnter, ...): methods of any access found by name on the script's class.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        static readonly ConcurrentDictionary<(Type, string, bool), MethodInfo> cache = new ConcurrentDictionary<(Type, string, bool), MethodInfo>();
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        // The most derived method of that name in the script's own classes (not the engine's core): without
        // parameters, or with one when an argument is passed (preferred then).
        internal static MethodInfo Find(Type type, string name, bool withArg)
        {
            return cache.GetOrAdd((type, name, withArg), key =>
            {
                for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(Object); t = t.BaseType)
                {
                    var found = t.GetMethods(Flags).Where(m => m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= (withArg ? 1 : 0));
                    MethodInfo best = found.OrderByDescending(m => m.GetParameters().Length).FirstOrDefault();
                    if (best != null) return best;
                }
                return null;
            });
        }

        // Calls the message if the object's class has it; an exception is logged, as the engine does, and the caller goes on.
        internal static object Call(Object target, string name) { return Invoke(target, Find(target.GetType(), name, false), null); }

        internal static object Call(Object target, string name, object arg) { return Invoke(target, Find(target.GetType(), name, true), arg); }

        static object Invoke(Object target, MethodInfo m, object arg)
        {
            if (m == null) return null;
            ParameterInfo[] ps = m.GetParameters();
            if (ps.Length == 1 && arg == null && ps[0].ParameterType.IsValueType) arg = Activator.CreateInstance(ps[0].ParameterType);
            try
            {
                return m.Invoke(target, ps.Length == 1 ? new[] { arg } : null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        // Sends a message to every script on the object (disabled ones too). The physics stand-in raises
        // OnTriggerEnter/Stay/Exit(Collider) and OnCollisionEnter/Stay/Exit(Collision) through this.
        internal static void Send(GameObject go, string name, object arg)
        {
            if (Object.IsNull(go)) return;
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour && !c.destroyed) Call(c, name, arg);
        }
    }
}
