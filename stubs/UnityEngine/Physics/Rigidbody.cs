// Stand-in for UnityEngine.Rigidbody, ForceMode and RigidbodyConstraints (Unity 2018/2019): a body moved by its velocity each fixed step, with gravity, forces and drag; no collision response.
namespace UnityEngine
{
    public class Rigidbody : Component
    {
        // Accelerations from Force/Acceleration pushes, applied on the next fixed step.
        Vector3 acceleration;
        Vector3 angularAcceleration;

        public Rigidbody() { Physics.Hook(); }

        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }
        public RigidbodyConstraints constraints { get; set; }

        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

        public void MoveRotation(Quaternion rot) { transform.rotation = rot; }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            if (mode == ForceMode.Force || mode == ForceMode.Impulse) force /= mass;
            if (mode == ForceMode.Force || mode == ForceMode.Acceleration) acceleration += force;
            else velocity += force;
        }

        // One fixed step: pushes and gravity change the velocities, drag slows them, frozen axes stay still, then the transform moves.
        internal void Step(float dt)
        {
            Vector3 a = acceleration + (useGravity ? Physics.gravity : Vector3.zero);
            Vector3 alpha = angularAcceleration;
            acceleration = angularAcceleration = Vector3.zero;
            if (isKinematic) return;
            velocity = Freeze((velocity + a * dt) * Mathf.Clamp01(1f - drag * dt), RigidbodyConstraints.FreezePositionX);
            angularVelocity = Freeze((angularVelocity + alpha * dt) * Mathf.Clamp01(1f - angularDrag * dt), RigidbodyConstraints.FreezeRotationX);
            transform.position += velocity * dt;
            if (angularVelocity.sqrMagnitude > 0f)
                transform.rotation = Quaternion.AngleAxis(angularVelocity.magnitude * dt * Mathf.Rad2Deg, angularVelocity.normalized) * transform.rotation;
        }

        // Zeroes the frozen axes; the Y and Z flags follow the X flag.
        Vector3 Freeze(Vector3 v, RigidbodyConstraints x)
        {
            int c = (int)constraints, bit = (int)x;
            return new Vector3((c & bit) != 0 ? 0f : v.x, (c & bit * 2) != 0 ? 0f : v.y, (c & bit * 4) != 0 ? 0f : v.z);
        }
    }

    public enum ForceMode
    {
        Force = 0,
        Acceleration = 5,
        Impulse = 1
    }

    [System.Flags]
    public enum RigidbodyConstraints
    {
        FreezePositionX = 2,
        FreezeRotationX = 16
    }
}
