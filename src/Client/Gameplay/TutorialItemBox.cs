/*
 * An item box that always hands out forcedItemId instead of a random draw, and does not count the
 * pickup in the kart's metrics.
 */
using UnityEngine;

namespace BRIBEVEL.Kart.Client.Gameplay
{
    public class TutorialItemBox : ItemBox
    {
        [SerializeField]
        private Metagame.ItemId forcedItemId;

        protected override void CollectItem(Collider collector)
        {
            collector.GetComponentInParent<GameplayKart>().AddItem(forcedItemId);
        }
    }
}
