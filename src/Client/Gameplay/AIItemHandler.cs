/*
 * Tries to use the kart's held item each time it changes waypoint, but only if it holds an item
 * and AssetsConfig was assigned. It rolls against the waypoint's chance for the item's category.
 * While leading, it keeps items flagged to be held when first.
 */
using BRIBEVEL.Kart.Client.Metagame;
using UnityEngine;

namespace BRIBEVEL.Kart.Client.Gameplay
{
    public class AIItemHandler : MonoBehaviour
    {
        public AssetsConfig AssetsConfig { private get; set; }

        private GameplayKart gameplayKart;
        private readonly AssetsConfig assetsConfig;

        private void Start()
        {
            gameplayKart = GetComponent<GameplayKart>();
            SetWaypointCallback();
        }

        private void OnDestroy()
        {
            if (gameplayKart)
                gameplayKart.ChangedWaypoint -= ChangedWaypoint;
        }

        private void SetWaypointCallback()
        {
            gameplayKart.ChangedWaypoint += ChangedWaypoint;
        }

        private void ChangedWaypoint(Waypoint wp)
        {
            if (gameplayKart.CurrentItem != ItemId.None && AssetsConfig != null)
            {
                ItemData itemData = AssetsConfig.Items.GetById(gameplayKart.CurrentItem);

                // The event subscription stays live when the component is disabled, so the enabled
                // check is made here.
                if (!this.enabled || (gameplayKart.IsFirst && itemData.AIShouldHoldIfFirst))
                {
                    return;
                }

                if (ShouldUseCurrentItem(GetChanceByItemCategory(wp, itemData.Category)))
                {
                    gameplayKart.UseItem();
                }
            }
        }

        private bool ShouldUseCurrentItem(float chance)
        {
            // Unity's float Random.Range includes both ends, so a chance of 1 always passes and a
            // chance of 0 passes only on an exact 0 roll.
            return Random.Range(0f, 1f) <= chance;
        }

        private float GetChanceByItemCategory(Waypoint wp, ItemCategory category)
        {
            switch (category)
            {
                case ItemCategory.LetBehind:
                    return wp.ItemChances.LetBehind;
                case ItemCategory.ThrowForwardStraight:
                    return wp.ItemChances.ThrowForwardStraight;
                case ItemCategory.ThrowForwardFollow:
                    return wp.ItemChances.ThrowForwardFollow;
                case ItemCategory.Consumable:
                    return wp.ItemChances.Consumable;
                case ItemCategory.Turbo:
                    return wp.ItemChances.Turbo;
                default:
                    // Categories not listed never trigger use.
                    return 0.0f;
            }
        }
    }
}
