/*
 * One-shot turbo: triggers the owner's turbo and expires immediately.
 */
using BRIBEVEL.Kart.Client.Metagame;
using UnityEngine;

namespace BRIBEVEL.Kart.Client.Gameplay
{
    public class Turbo : BaseItem
    {
        protected override void UseImpl(Transform parent)
        {
            Owner.UsedTurbo();
            Expire();
        }
    }
}
