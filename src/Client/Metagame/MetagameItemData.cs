/*
 * Defines metagame item data keyed by string id and a map that resolves each item's sprite, view
 * color and localization keys. A ScriptableObject wrapper lets the map be created from the editor
 * menu. TryGetItemSprite substitutes a fallback id when the given id is empty or yields no sprite.
 */
using System;
using BRIBEVEL.Kart.Utils;
using BRIBEVEL.Kart.Utils.TypeId;
using UnityEngine;

namespace BRIBEVEL.Kart.Client.Metagame
{
    [Serializable]
    public class MetagameItemDataMap : TypeIdMap<string, MetagameItemData>
    {
        public MetagameItemDataMap(MetagameItemData[] types) : base(types) { }

        public Sprite GetItemSprite(string itemId)
        {
            // The null-conditional turns a null lookup result into a null sprite instead of
            // throwing.
            return GetById(itemId)?.Sprite;
        }
        
        public Sprite TryGetItemSprite(string itemId, string fallbackId = "00_shop_default")
        {
            if (string.IsNullOrEmpty(itemId))
            {
                return GetItemSprite(fallbackId);
            }
            // The fallback is used both when no item has the id and when the item's sprite is
            // null. If the fallback also yields nothing, the result is null.
            return GetItemSprite(itemId) ?? GetItemSprite(fallbackId);
        }

        public Color GetViewColor(string itemId)
        {
            // Unlike GetItemSprite, this has no null check on the lookup result.
            return GetById(itemId).ViewColor;
        }

        public string GetTitleKeyForItem(string itemId)
        {
            return itemId;
        }

        public string GetDescriptionKeyForItem(string itemId)
        {
            // The title key is the id itself; the description key appends "_desc", so "gem" gives
            // "gem_desc".
            return $"{itemId}_desc";
        }
    }

    [Serializable]
    public class MetagameItemData : TypeId<string>
    {
        public enum MetagameItemType
        {
            Other,
            Currency,
            Gacha,
            GachaFragment,
            Consumable,
            LevelUp,
            RankUp,
            RankUpBit,
        }
        
        [SerializeField] private Sprite sprite;
        [SerializeField] private string prefabName;
        [SerializeField] private MetagameItemType type;
        
        /// <summary>
        /// Defaults to white when no color is set in the inspector.
        /// </summary>
        [SerializeField] private Color viewColor = Color.white;
        
        public Sprite Sprite => sprite;
        public string PrefabName => prefabName;
        public MetagameItemType ItemType => type;
        public Color ViewColor => viewColor;

        public MetagameItemData(string name, string id) : base(name, id) { }
    }

    [CreateAssetMenu(menuName = "Kart/Metagame Item Data Set")]
    public class MetagameItemDataMapAsset : ScriptableObjectWrapper<MetagameItemDataMap> { }
}
