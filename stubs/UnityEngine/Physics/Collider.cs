// Stand-in for UnityEngine.Collider, BoxCollider and SphereCollider (Unity 2018/2019): the simple shapes the physics stand-in tests; a bare Collider is a unit box.
namespace UnityEngine
{
    public class Collider : Component
    {
        public Collider() { Physics.Hook(); }

        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        internal virtual Shape shape => Shape.Box(transform, Vector3.zero, Vector3.one);
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        internal override Shape shape => Shape.Box(transform, center, size);
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        internal override Shape shape
        {
            get
            {
                Vector3 s = transform.lossyScale;
                float scale = Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
                return new Shape { center = transform.TransformPoint(center), rotation = Quaternion.identity, radius = radius * scale, sphere = true };
            }
        }
    }

    // A collider's shape in the world: a sphere, or a box turned by rotation with half sizes extents.
    internal struct Shape
    {
        public Vector3 center;
        public Quaternion rotation;
        public Vector3 extents;
        public float radius;
        public bool sphere;

        internal static Shape Box(Transform t, Vector3 center, Vector3 size)
        {
            Vector3 s = Vector3.Scale(size, t.lossyScale) * 0.5f;
            return new Shape { center = t.TransformPoint(center), rotation = t.rotation, extents = new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)) };
        }

        float[] Extents => new[] { extents.x, extents.y, extents.z };
        Vector3[] Axes => new[] { rotation * Vector3.right, rotation * Vector3.up, rotation * Vector3.forward };

        // The point of the shape nearest to p (p itself when inside).
        internal Vector3 Closest(Vector3 p)
        {
            Vector3 d = p - center;
            if (sphere) return d.sqrMagnitude <= radius * radius ? p : center + d.normalized * radius;
            Vector3 l = Quaternion.Inverse(rotation) * d;
            l = new Vector3(Mathf.Clamp(l.x, -extents.x, extents.x), Mathf.Clamp(l.y, -extents.y, extents.y), Mathf.Clamp(l.z, -extents.z, extents.z));
            return center + rotation * l;
        }

        internal static bool Overlap(Shape a, Shape b)
        {
            if (a.sphere) return (b.Closest(a.center) - a.center).sqrMagnitude <= a.radius * a.radius;
            if (b.sphere) return Overlap(b, a);
            // Two boxes: apart if some axis (a face of either, or a cross of their edges) separates them.
            Vector3[] ax = a.Axes, bx = b.Axes;
            float[] ae = a.Extents, be = b.Extents;
            Vector3 d = b.center - a.center;
            for (int i = 0; i < 15; i++)
            {
                Vector3 l = i < 3 ? ax[i] : i < 6 ? bx[i - 3] : Vector3.Cross(ax[(i - 6) / 3], bx[(i - 6) % 3]);
                if (l.sqrMagnitude < 1e-8f) continue;
                float ra = 0f, rb = 0f;
                for (int k = 0; k < 3; k++)
                {
                    ra += Mathf.Abs(Vector3.Dot(ax[k], l)) * ae[k];
                    rb += Mathf.Abs(Vector3.Dot(bx[k], l)) * be[k];
                }
                if (Mathf.Abs(Vector3.Dot(d, l)) > ra + rb) return false;
            }
            return true;
        }

        // Where a ray from outside first enters the shape; a ray starting inside hits nothing, as in the engine.
        internal bool Raycast(Vector3 origin, Vector3 direction, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            Vector3 o = origin - center;
            if (sphere)
            {
                float b = Vector3.Dot(o, direction), c = o.sqrMagnitude - radius * radius, disc = b * b - c;
                if (c <= 0f || disc < 0f || -b - Mathf.Sqrt(disc) < 0f) return false;
                distance = -b - Mathf.Sqrt(disc);
                normal = (o + direction * distance).normalized;
                return true;
            }
            Vector3[] axes = Axes;
            float[] e = Extents;
            float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                float p = Vector3.Dot(o, axes[i]), v = Vector3.Dot(direction, axes[i]);
                if (Mathf.Abs(v) < 1e-8f)
                {
                    if (Mathf.Abs(p) > e[i]) return false;
                    continue;
                }
                float t1 = (-e[i] - p) / v, t2 = (e[i] - p) / v;
                if (Mathf.Min(t1, t2) > enter)
                {
                    enter = Mathf.Min(t1, t2);
                    normal = v > 0f ? -axes[i] : axes[i];
                }
                exit = Mathf.Min(exit, Mathf.Max(t1, t2));
            }
            if (enter < 0f || enter > exit) return false;
            distance = enter;
            return true;
        }
    }
}
