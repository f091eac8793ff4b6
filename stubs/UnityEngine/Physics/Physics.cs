// Stand-in for UnityEngine.Physics, RaycastHit, Collision and ContactPoint (Unity 2018/2019): queries against the colliders that exist, and on each fixed step the bodies move and overlaps raise the trigger and collision messages.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Physics
    {
        static readonly HashSet<(Collider, Collider)> ignored = new HashSet<(Collider, Collider)>();
        static Dictionary<(Collider, Collider), bool> touching = new Dictionary<(Collider, Collider), bool>();

        static Physics() { EngineLoop.FixedStep += Simulate; }

        // Bodies and colliders call this when made, so the fixed step runs the physics from the first one on.
        internal static void Hook() { }

        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            direction = direction.normalized;
            bool hit = false;
            foreach (Collider c in Colliders(layerMask))
            {
                if (!c.shape.Raycast(origin, direction, out float distance, out Vector3 normal) || distance > maxDistance) continue;
                maxDistance = distance;
                hitInfo = new RaycastHit { collider = c, point = origin + direction * distance, normal = normal, distance = distance };
                hit = true;
            }
            return hit;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
        {
            var sphere = new Shape { center = position, radius = radius, sphere = true };
            return Colliders(layerMask).Where(c => Shape.Overlap(sphere, c.shape)).ToArray();
        }

        public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
        {
            if (ignore) ignored.Add(Pair(collider1, collider2));
            else ignored.Remove(Pair(collider1, collider2));
        }

        static IEnumerable<Collider> Colliders(int layerMask)
        {
            return Object.FindObjectsOfType<Collider>().Where(c => c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0);
        }

        static (Collider, Collider) Pair(Collider a, Collider b) { return a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a); }

        // After the FixedUpdate messages: bodies move, then pairs of overlapping colliders (at least one on a body)
        // get Enter, Stay and Exit messages, on the collider's object and on its body's.
        static void Simulate()
        {
            Rigidbody[] bodies = Object.FindObjectsOfType<Rigidbody>();
            foreach (Rigidbody body in bodies) body.Step(Time.fixedDeltaTime);
            var owners = bodies.ToDictionary(b => b.gameObject);
            Collider[] colliders = Object.FindObjectsOfType<Collider>().Where(c => c.enabled).ToArray();
            var attached = colliders.ToDictionary(c => c, c => GameObject.Parents(c.gameObject).Select(g => owners.GetValueOrDefault(g)).FirstOrDefault(b => b != null));
            var now = new Dictionary<(Collider, Collider), bool>();
            for (int i = 0; i < colliders.Length; i++)
                for (int j = i + 1; j < colliders.Length; j++)
                {
                    (Collider a, Collider b) = Pair(colliders[i], colliders[j]);
                    Rigidbody ra = attached[a], rb = attached[b];
                    bool trigger = a.isTrigger || b.isTrigger;
                    if (ra == rb || ignored.Contains((a, b)) || !Shape.Overlap(a.shape, b.shape)) continue;
                    // Colliding (not triggering) needs a body that isn't kinematic.
                    if (trigger || (ra != null && !ra.isKinematic) || (rb != null && !rb.isKinematic)) now[(a, b)] = trigger;
                }
            Dictionary<(Collider, Collider), bool> before = touching;
            touching = now;
            foreach (var pair in now) Raise(pair.Key, pair.Value, before.ContainsKey(pair.Key) ? "Stay" : "Enter", attached);
            // A pair that parts while both are still enabled and active exits; one disabled or destroyed exits silently.
            foreach (var pair in before)
                if (!now.ContainsKey(pair.Key) && attached.ContainsKey(pair.Key.Item1) && attached.ContainsKey(pair.Key.Item2))
                    Raise(pair.Key, pair.Value, "Exit", attached);
        }

        static void Raise((Collider a, Collider b) pair, bool trigger, string phase, Dictionary<Collider, Rigidbody> attached)
        {
            if (trigger)
            {
                Send(pair.a, "OnTrigger" + phase, pair.b, attached);
                Send(pair.b, "OnTrigger" + phase, pair.a, attached);
            }
            else
            {
                Send(pair.a, "OnCollision" + phase, Hit(pair.a, pair.b, attached), attached);
                Send(pair.b, "OnCollision" + phase, Hit(pair.b, pair.a, attached), attached);
            }
        }

        static void Send(Collider to, string message, object arg, Dictionary<Collider, Rigidbody> attached)
        {
            if (!to) return;
            GameObject go = to.gameObject;
            Messages.Send(go, message, arg);
            Rigidbody body = attached[to];
            if (body && body.gameObject != go) Messages.Send(body.gameObject, message, arg);
        }

        // What the collider self meets: the other collider, and one contact on the other's surface facing self.
        static Collision Hit(Collider self, Collider other, Dictionary<Collider, Rigidbody> attached)
        {
            Shape s = self.shape, o = other.shape;
            Vector3 point = o.Closest(s.center);
            Vector3 normal = (s.center - point).normalized;
            if (normal == Vector3.zero) normal = (s.center - o.center).normalized;
            if (normal == Vector3.zero) normal = Vector3.up;
            return new Collision { collider = other, rigidbody = attached[other], contacts = new[] { new ContactPoint { point = point, normal = normal } } };
        }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
    }

    public class Collision
    {
        internal Rigidbody rigidbody;

        public Collider collider { get; internal set; }
        public GameObject gameObject => rigidbody ? rigidbody.gameObject : collider.gameObject;
        public ContactPoint[] contacts { get; internal set; }
    }

    public struct ContactPoint
    {
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
    }
}
