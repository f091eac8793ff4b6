/*
 * Defines in-race item data keyed by ItemId and a map of those entries. A ScriptableObject wrapper
 * lets the map be created from the editor menu and loaded at runtime. Each ItemData keeps
 * inspector-set private fields behind read-only properties, so code cannot change them at runtime.
 */
using System;
using BRIBEVEL.Kart.Utils;
using BRIBEVEL.Kart.Utils.TypeId;
using UnityEngine;

namespace BRIBEVEL.Kart.Client.Metagame
{
    [Serializable]
    public class ItemDataMap : TypeIdMap<ItemId, ItemData>
    {
        /// <summary>
        /// The parameterless constructor starts the map with no entries.
        /// </summary>
        public ItemDataMap() : base(Array.Empty<ItemData>()) { }
    }

    [Serializable]
    public class ItemData : TypeId<ItemId>
    {
        [SerializeField] private Sprite     alertThumbnail;
        [SerializeField] private Sprite     circleThumbnail;
        /// <summary>
        /// Refers to another item by its id rather than holding the item itself.
        /// </summary>
        [SerializeField] private ItemId     nextId;
        [SerializeField] private int        summonCount;
        [SerializeField] private string     prefabName;
        [SerializeField] private ItemCategory category;
        [SerializeField] private bool       aiShouldHoldIfFirst;
        [SerializeField] private bool       expireWithTime;
        [SerializeField] private float      baseDamage;
       
        public Sprite                AlertThumbnail => alertThumbnail;
        public Sprite                CircleThumbnail => circleThumbnail;
        public ItemId                NextId => nextId;
        public int                   SummonCount => summonCount;
        public string                PrefabName => prefabName;
        public ItemCategory          Category => category;
        public bool                  ExpireWithTime => expireWithTime;
        public bool                  AIShouldHoldIfFirst => aiShouldHoldIfFirst;
        public float                 BaseDamage => baseDamage;

        /// <summary>
        /// Only name and id are passed to the TypeId base. Every serialized field keeps its default
        /// until the inspector or serialized data fills it.
        /// </summary>
        public ItemData(string name, ItemId id) : base(name, id) { }
        
    }

    [CreateAssetMenu(menuName = "Kart/Item Data Map")]
    public class ItemDataMapAsset : ScriptableObjectWrapper<ItemDataMap> { }
}
