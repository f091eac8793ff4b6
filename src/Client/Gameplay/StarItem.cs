/*
 * Hands powerTimeInSeconds to the owner's star power and expires at once, so the item itself does
 * not track the duration.
 */
using BRIBEVEL.Kart.Client.Metagame;
using UnityEngine;

namespace BRIBEVEL.Kart.Client.Gameplay
{
    public class StarItem : BaseItem
    {
        [SerializeField] private float powerTimeInSeconds;
    
        protected override void UseImpl(Transform parent)
        {
            Owner.UsedStarPower(powerTimeInSeconds);
            Expire();
        }
    }
}
