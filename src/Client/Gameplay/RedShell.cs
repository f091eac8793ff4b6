/*
 * Homing shell aimed at the kart directly ahead of its owner. It ignores its owner, damages and
 * expires on any other kart, and expires on other items except siblings just fired.
 */
using BRIBEVEL.Kart.Client.Metagame;
using UnityEngine;

namespace BRIBEVEL.Kart.Client.Gameplay
{
    public class RedShell : HomingShellItem
    {
        protected override void UseImpl(Transform parent)
        {
            var kartAhead = Owner.GameplayKart.KartAhead;
            var targetKart = kartAhead != null ? kartAhead.GetComponent<KartItem>() : null;
            // With no kart ahead, or if that kart is the owner, it follows waypoints untargeted.
            SetupShell(parent, targetKart != Owner ? targetKart : null);
        }

        protected override void OnKartCollision(KartItem kartHit)
        {
            if (kartHit == Owner) return;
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
    }
}
