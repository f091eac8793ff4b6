/*
 * Unguided shell fired straight ahead that slides along the track surface and bounces off
 * obstacles. It expires on hitting a kart or an item, on losing the ground, or on reaching
 * maxRicochet bounces.
 */
using BRIBEVEL.Kart.Client.Metagame;
using UnityEngine;

namespace BRIBEVEL.Kart.Client.Gameplay
{
    public class GreenShell : ShellItem
    {
        [SerializeField] private int maxRicochet;

        private int timesRicocheted;
        /// <summary>
        /// Last nonzero ground normal, kept so motion stays on the track plane while the ground ray
        /// misses.
        /// </summary>
        private Vector3 lastValidGroundNormal;

        protected override void UseImpl(Transform parent)
        {
            timesRicocheted = 0;
            SetupShell(parent, null);
        }

        void Ricochet(Vector3 hitNormal)
        {
            transform.forward = Vector3.Reflect(transform.forward, hitNormal);
        }

        private void FixedUpdate()
        {
            if (State == ItemState.Used)
            {
                if (FloatMovement.GroundNormal != Vector3.zero) lastValidGroundNormal = FloatMovement.GroundNormal;
                transform.forward = Vector3.ProjectOnPlane(transform.forward, lastValidGroundNormal);
                // Moves at impulseMultiplier units per second along the projected forward.
                transform.position += transform.forward.normalized * impulseMultiplier * Time.fixedDeltaTime;
            }

            LateFixedUpdate();
        }

        protected override void OnKartCollision(KartItem kartHit)
        {
            // The owner is immune until the first bounce.
            if (timesRicocheted == 0 && kartHit == Owner) return;
            HitKart(kartHit);
            Expire();
        }

        protected override void OnItemCollision(BaseItem itemHit)
        {
            if (itemHit == null) return;
            if (ShouldNotCollideWithItem(itemHit)) {
                return;
            }
            
            Expire();
        }

        protected override void OnGroundNotFound()
        {
            Expire();
        }

        protected override void OnObstacleFound(Vector3 hitNormal)
        {
            timesRicocheted++;
            // The first bounce restores collision with the owner, which Use left disabled for
            // green shells, so the owner can now be hit.
            if (timesRicocheted == 1) SetCollisionWithParent(Owner, true);
            Ricochet(hitNormal);
            // With maxRicochet 3, the third obstacle reflects the shell and then expires it.
            if (timesRicocheted == maxRicochet) Expire();
        }
    }
}
