// The stand-in's own player loop (not a Unity API): the host and the tests run frames with Step(deltaTime).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class EngineLoop
    {
        internal enum Phase { None, Fixed, Update, EndOfFrame }

        internal class Invocation
        {
            public MonoBehaviour owner;
            public string method;
            public float at, rate;
        }

        internal class Operation
        {
            public AsyncOperation op;
            public Func<bool> ready;
            public Action work;
            public int frame;
        }

        internal static readonly List<GameObject> gameObjects = new List<GameObject>();
        internal static readonly List<Object> assets = new List<Object>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static readonly List<Operation> operations = new List<Operation>();
        static readonly List<(Object obj, float at)> doomed = new List<(Object, float)>();
        internal static Phase phase;
        internal static int fixedSteps;
        static readonly LoopContext context = new LoopContext();

        // Raised on each fixed step after the FixedUpdate messages: the physics stand-in moves bodies and raises its messages here.
        internal static event Action FixedStep;
        // Raised each frame after the Update messages (tweens advance here).
        internal static event Action Updated;

        // Runs the [RuntimeInitializeOnLoadMethod] bootstraps of the loaded assemblies, BeforeSceneLoad ones first,
        // as the engine does at start; the host calls it once before it builds the boot objects.
        public static void Boot()
        {
            context.Install();
            var methods = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic)
                .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); } })
                .SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                .Select(m => (m, attr: m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>()))
                .Where(x => x.attr != null)
                .OrderBy(x => x.attr.loadType == RuntimeInitializeLoadType.BeforeSceneLoad ? 0 : 1);
            foreach (var (m, _) in methods.ToList()) m.Invoke(null, null);
        }

        // One frame: time advances by deltaTime (scaled by Time.timeScale), then async operations, Start,
        // FixedUpdate at the fixed step, Update, Invoke and coroutines, the posted await continuations,
        // LateUpdate, destruction, end of frame. The loop's synchronization context is installed on the
        // thread that steps it.
        public static void Step(float deltaTime)
        {
            if (SynchronizationContext.Current != context) context.Install();
            Time.Advance(deltaTime);
            foreach (Operation o in operations.ToArray())
                if (o.frame < Time.frameCount && o.ready())
                {
                    operations.Remove(o);
                    o.work?.Invoke();
                    o.op.Complete();
                }
            StartPending();
            phase = Phase.Fixed;
            while (Time.NextFixedStep())
            {
                fixedSteps++;
                Each("FixedUpdate");
                FixedStep?.Invoke();
                Resume(Phase.Fixed);
            }
            Time.EndFixedSteps();
            phase = Phase.Update;
            StartPending();
            Each("Update");
            Updated?.Invoke();
            foreach (Invocation i in invokes.ToArray())
            {
                if (Time.time < i.at || !invokes.Contains(i)) continue;
                if (i.rate > 0f) i.at += i.rate;
                else invokes.Remove(i);
                Messages.Call(i.owner, i.method);
            }
            Resume(Phase.Update);
            context.Run();
            Each("LateUpdate");
            DestroyDoomed();
            phase = Phase.EndOfFrame;
            Resume(Phase.EndOfFrame);
            DestroyDoomed();
            phase = Phase.None;
        }

        // Set by Application.Quit: the host's loop stops on it, then the host sends OnApplicationQuit (Quit).
        public static bool QuitRequested { get; internal set; }

        public static void Quit() { foreach (MonoBehaviour b in behaviours.ToArray()) Messages.Call(b, "OnApplicationQuit"); }

        static void StartPending()
        {
            for (bool again = true; again;)
            {
                again = false;
                foreach (MonoBehaviour b in behaviours.ToArray())
                {
                    if (b.started || !b.isActiveAndEnabled) continue;
                    b.started = again = true;
                    if (Messages.Call(b, "Start") is IEnumerator routine) b.StartCoroutine(routine);
                }
            }
        }

        static void Each(string message)
        {
            foreach (MonoBehaviour b in behaviours.ToArray())
                if (b.started && b.isActiveAndEnabled) Messages.Call(b, message);
        }

        static void Resume(Phase p)
        {
            foreach (Coroutine c in coroutines.ToArray())
                if (!c.done && c.Ready(p)) c.Step();
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (Coroutine c in coroutines.Where(c => c.owner == (object)owner && which(c)).ToList()) c.Finish();
        }

        internal static void Register(GameObject go) { gameObjects.Add(go); }

        // Objects the Find calls see: active objects and their components (all of them if includeInactive), and assets.
        internal static IEnumerable<Object> AllObjects(bool includeInactive)
        {
            foreach (GameObject go in gameObjects.ToArray())
            {
                if (go.destroyed || (!includeInactive && !go.activeInHierarchy)) continue;
                yield return go;
                foreach (Component c in go.components.ToArray())
                    if (!c.destroyed) yield return c;
            }
            foreach (Object a in assets.ToArray())
                if (!a.destroyed) yield return a;
        }

        // Awake (once) and OnEnable for a component whose object is active in the hierarchy.
        internal static void Awaken(Component c)
        {
            if (c.destroyed) return;
            bool first = !c.awoken;
            c.awoken = true;
            if (!(c is MonoBehaviour b)) return;
            if (first)
            {
                behaviours.Add(b);
                Messages.Call(b, "Awake");
            }
            if (!b.destroyed && b.m_Enabled && b.gameObject.activeInHierarchy) Messages.Call(b, "OnEnable");
        }

        static void Disable(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c is Behaviour b && b.m_Enabled && c.awoken && !c.destroyed) Messages.Call(c, "OnDisable");
                if (c is MonoBehaviour mb) StopCoroutines(mb, _ => true);
            }
        }

        // Applies a change of active state or parent, then sends Awake/OnEnable or OnDisable where activeInHierarchy changed.
        internal static void ChangeActive(GameObject root, Action change)
        {
            var before = GameObject.Family(root, true).Select(g => (g, was: g.activeInHierarchy)).ToList();
            change();
            foreach (var (g, was) in before)
            {
                if (g.destroyed || was == g.activeInHierarchy) continue;
                if (was) Disable(g);
                else
                    foreach (Component c in g.components.ToArray())
                        if (g.activeInHierarchy) Awaken(c);
            }
        }

        internal static void DestroyLater(Object obj, float t) { doomed.Add((obj, Time.time + t)); }

        static void DestroyDoomed()
        {
            for (int i = 0; i < doomed.Count; i++)
            {
                var (obj, at) = doomed[i];
                if (at > Time.time) continue;
                doomed.RemoveAt(i--);
                if (!obj.destroyed) DestroyNow(obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            switch (obj)
            {
                case GameObject go:
                    List<GameObject> family = GameObject.Family(go, true).ToList();
                    foreach (GameObject g in family)
                        if (g.activeInHierarchy) Disable(g);
                    foreach (GameObject g in family)
                        foreach (Component c in g.components.ToArray())
                            if (c is MonoBehaviour && c.awoken && !c.destroyed) Messages.Call(c, "OnDestroy");
                    go.transform.m_Parent?.m_Children.Remove(go.transform);
                    foreach (GameObject g in family)
                    {
                        gameObjects.Remove(g);
                        g.destroyed = true;
                        foreach (Component c in g.components) Gone(c);
                    }
                    break;
                case Transform _:
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                    break;
                case Component c:
                    if (c is Behaviour b && b.isActiveAndEnabled) Messages.Call(c, "OnDisable");
                    if (c is MonoBehaviour && c.awoken) Messages.Call(c, "OnDestroy");
                    c.m_GameObject.components.Remove(c);
                    Gone(c);
                    break;
                default:
                    if (obj is ScriptableObject)
                    {
                        Messages.Call(obj, "OnDisable");
                        Messages.Call(obj, "OnDestroy");
                    }
                    assets.Remove(obj);
                    obj.destroyed = true;
                    break;
            }
        }

        // Unity's synchronization context: what is posted from any thread (await continuations) runs on the loop's
        // thread in the next frame's update phase; Send runs at once on the loop's thread, and waits for it from others.
        sealed class LoopContext : SynchronizationContext
        {
            readonly List<(SendOrPostCallback callback, object state)> posted = new List<(SendOrPostCallback, object)>();
            Thread thread;

            internal void Install()
            {
                thread = Thread.CurrentThread;
                SetSynchronizationContext(this);
            }

            public override SynchronizationContext CreateCopy() { return this; }

            public override void Post(SendOrPostCallback d, object state)
            {
                lock (posted) posted.Add((d, state));
            }

            public override void Send(SendOrPostCallback d, object state)
            {
                if (Thread.CurrentThread == thread)
                {
                    d(state);
                    return;
                }
                using (var done = new ManualResetEventSlim())
                {
                    Post(s => { try { d(s); } finally { done.Set(); } }, state);
                    done.Wait();
                }
            }

            // The work posted before this frame's turn; an exception is logged and the rest runs.
            internal void Run()
            {
                (SendOrPostCallback callback, object state)[] work;
                lock (posted)
                {
                    work = posted.ToArray();
                    posted.Clear();
                }
                foreach (var (callback, state) in work)
                {
                    try { callback(state); }
                    catch (Exception e) { Debug.LogException(e); }
                }
            }
        }

        // Removed from the loop before it is marked destroyed (a destroyed object equals every other one).
        static void Gone(Component c)
        {
            if (c is MonoBehaviour b)
            {
                behaviours.Remove(b);
                StopCoroutines(b, _ => true);
                invokes.RemoveAll(i => i.owner == (object)b);
            }
            c.destroyed = true;
        }
    }
}
