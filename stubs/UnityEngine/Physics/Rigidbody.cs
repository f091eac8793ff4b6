// Stand-in for UnityEngine.Rigidbody, ForceMode, RigidbodyConstraints and RigidbodyInterpolation (Unity 2018/2019): a body moved by its velocity each fixed step, with gravity, forces and drag; no collision response.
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
        public RigidbodyInterpolation interpolation { get; set; }

        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

        public void MovePosition(Vector3 position) { transform.position = position; }
        public void MoveRotation(Quaternion rot) { transform.rotation = rot; }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            if (mode == ForceMode.Force || mode == ForceMode.Impulse) force /= mass;
            if (mode == ForceMode.Force || mode == ForceMode.Acceleration) acceleration += force;
            else velocity += force;
        }

        public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force) { AddForce(transform.rotation * force, mode); }

        // The body turns as a unit sphere of its mass would: the torque is divided by the mass alone.
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            if (mode == ForceMode.Force || mode == ForceMode.Impulse) torque /= mass;
            if (mode == ForceMode.Force || mode == ForceMode.Acceleration) angularAcceleration += torque;
            else angularVelocity += torque;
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
        Impulse = 1,
        VelocityChange = 2
    }

    [System.Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionX = 2,
        FreezePositionY = 4,
        FreezePositionZ = 8,
        FreezeRotationX = 16,
        FreezeRotationY = 32,
        FreezeRotationZ = 64,
        FreezePosition = 14,
        FreezeRotation = 112,
        FreezeAll = 126
    }

    public enum RigidbodyInterpolation
    {
        None = 0,
        Interpolate = 1,
        Extrapolate = 2
    }
}
