/*
 * Timed turbo: using it triggers the owner's turbo, and the item stays alive until
 * timeActiveInSeconds have passed since UsedAt, then expires.
 */
using BRIBEVEL.Kart.Client.Metagame;
using UnityEngine;

namespace BRIBEVEL.Kart.Client.Gameplay
{
    public class GoldenTurbo : BaseItem
    {
        [SerializeField] private float timeActiveInSeconds;

        private void Update()
        {
            if (State == ItemState.Expired) return;
            // MinValue means not yet used, so summoned items never time out.
            if (UsedAt == System.DateTime.MinValue) return;
            if ((AppDateTime.UtcNow - UsedAt).TotalSeconds > timeActiveInSeconds)
                Expire();
        }

        protected override void UseImpl(Transform parent)
        {
            Owner.UsedTurbo();
        }
    }
}
