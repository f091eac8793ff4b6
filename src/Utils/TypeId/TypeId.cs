using System;
using UnityEngine;

namespace BRIBEVEL.Kart.Utils.TypeId
{
    /// <summary>
    /// Base of the data entries kept in a TypeIdMap: a display name and the id it is looked up by.
    /// </summary>
    [Serializable]
    public class TypeId<TId>
    {
        [SerializeField] private string name;
        [SerializeField] private TId id;

        public string Name => name;
        public TId Id => id;

        public TypeId(string name, TId id)
        {
            this.name = name;
            this.id = id;
        }
    }
}
