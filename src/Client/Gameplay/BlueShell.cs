/*
 * Homing shell aimed at the race leader. When it reaches that kart it sets off an area explosion
 * that hits every kart in range, while karts it touches on the way take a direct hit without
 * stopping it.
 */
using BRIBEVEL.Kart.Client.Metagame;
using UnityEngine;

namespace BRIBEVEL.Kart.Client.Gameplay
{
    public class BlueShell : HomingShellItem
    {
        [SerializeField] private ExplosiveBehaviour explosiveBehaviour;

        protected override void UseImpl(Transform parent)
        {
            var kartFirst = Owner.GameplayKart.KartInFirst;
            var targetKart = kartFirst != null ? kartFirst.GetComponent<KartItem>() : null;
            // Goes untargeted, following waypoints only, when the owner is itself in first place.
            SetupShell(parent, targetKart != Owner ? targetKart : null);
        }

        /// <summary>
        /// Calls ShellItem's Awake and OnDestroy explicitly, so the ground-loss subscription is
        /// still wired next to the explosion handler.
        /// </summary>
        void Awake()
        {
            base.Awake();
            explosiveBehaviour.Exploded += OnExplosion;
        }

        void OnDestroy()
        {
            base.OnDestroy();
            explosiveBehaviour.Exploded -= OnExplosion;
        }

        protected override void OnItemCollision(BaseItem itemHit)
        {
            // Only another blue shell stops it.
            if (itemHit.Id != ItemId.BlueShell) return;
            Expire();
        }

        protected override void OnKartCollision(KartItem kartHit)
        {
            if (Target && kartHit == Target)
            {
                explosiveBehaviour.ExecuteExplosion();
                return;
            }

            HitKart(kartHit);
        }

        /// <summary>
        /// Every affected collider is on the Kart layer, and the owner is hit too if it is in
        /// range. The shell expires even when nothing was caught.
        /// </summary>
        private void OnExplosion(Collider[] collidersAffected)
        {
            if (collidersAffected.Length != 0)
            {
                foreach (var kartCollider in collidersAffected)
                {
                    var kartItem = kartCollider.GetComponentInParent<KartItem>();
                    HitKart(kartItem);
                }
            }
            Expire();
        }
    }
}
