/*
 * Marks a box trigger volume with area flags. As a kart's collider enters or leaves, it sets the
 * matching flags to true or false on the KartPhysics found in that collider's parents. Several
 * flags can be on at once, and each is applied on its own. A glider area also passes its target,
 * its own transform as the start and its fall speed.
 */
using UnityEngine;

namespace BRIBEVEL.Kart.Client.Gameplay
{
    [RequireComponent(typeof(BoxCollider))]
    // Represents a trigger type zone, which adjusts Kart behaviour inside.
    public class TriggerArea : MonoBehaviour
    {
        public float gliderFallSpeed = 5;

        public bool TurboArea;
        public bool TrickArea;
        public bool GliderArea;
        public bool TurnOffGliderArea;
        public bool ResetArea;
        public bool SafeJumpArea;

        public Transform GliderTarget;

        private Collider trigger;


        void Awake()
        {
            trigger = GetComponent<Collider>();
        }

        // When a kart gets inside the area.
        void OnTriggerEnter(Collider other)
        {
            UpdateKartPhysics(other, true);
        }

        // When a kart gets outside the area.
        void OnTriggerExit(Collider other)
        {
            UpdateKartPhysics(other, false);
        }

        // Updates the kart physics accordingly.
        void UpdateKartPhysics(Component other, bool status)
        {
            // Any collider under a KartPhysics can fire this, so the lookup goes upward through
            // the parents, and colliders with no KartPhysics above them are ignored.
            var kartPhysics = other.GetComponentInParent<KartPhysics>();

            if (!kartPhysics) {
                return;
            }

            if (GliderArea)
            {
                kartPhysics.IsOnGliderArea = status;
                kartPhysics.GliderTarget = GliderTarget;
                kartPhysics.GliderStart = transform;
                kartPhysics.gliderFallSpeed = gliderFallSpeed;
            }

            if (TurboArea)
            {
                kartPhysics.IsOnTurboArea = status;
            }

            if (TrickArea)
            {
                kartPhysics.IsOnTrickArea = status;
            }

            if (ResetArea)
            {
                kartPhysics.IsOnResetArea = status;
            }

            if (SafeJumpArea)
            {
                kartPhysics.IsOnSafeJumpArea = status;
            }

            // Unlike the other flags, this ignores status, so the glider is switched off on both
            // entering and leaving.
            if (TurnOffGliderArea)
            {
                kartPhysics.SetGliderEnabled(false);
            }
        }

        // Mostly for debug and edit purposes
        void OnDrawGizmos()
        {
            // In the editor, gizmos can be drawn before Awake has run, so the collider is fetched
            // here, and the box is then forced to act as a trigger.
            if (!trigger)
            {
                Awake();
            }

            trigger.isTrigger = true;
        }

        // Mostly for debug and edit purposes
        [System.Diagnostics.Conditional("UNITY_ASSERTIONS")]
        void OnValidate()
        {
            bool overlapping = GliderArea && TurboArea;

            Debug.Assert(!overlapping, "You are setting up physics overlapping areas in a zone, which is not advised, " +
                "since areas priority hasn't been implemented yet!", this);
        }
    }
}
