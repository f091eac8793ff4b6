using UnityEngine;

namespace BRIBEVEL.Kart.Client.Gameplay
{
    /// <summary>
    /// Component responsible for checking if we are inside a vacuum area.
    /// </summary>
    public class Vacuum : MonoBehaviour
    {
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
            // Only colliders tagged Kart count; the tag must be on the colliding object itself.
            if (!other.gameObject.CompareTag("Kart")) {
                return;
            }

            // The KartPhysics is looked up on this area's own parents, not on the entering kart.
            var kartPhysics = GetComponentInParent<KartPhysics>();

            if (!kartPhysics) {
                return;
            }

            // Called on both enter and exit, with status telling which.
            kartPhysics.OnVacuumArea(status);
        }
    }
}
