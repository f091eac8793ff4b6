using System;
using System.Collections.Generic;
using UnityEngine;

namespace BRIBEVEL.Kart.Utils.TypeId
{
    /// <summary>
    /// The serialized entries, looked up by id through a dictionary built on first lookup.
    /// </summary>
    [Serializable]
    public class TypeIdMap<TId, T> where T : TypeId<TId>
    {
        [SerializeField] private T[] types;

        private Dictionary<TId, T> byId;

        public IEnumerable<T> Values => types;

        public TypeIdMap(T[] types)
        {
            this.types = types;
        }

        /// <summary>
        /// Null for an unknown id.
        /// </summary>
        public T GetById(TId id)
        {
            if (byId == null)
            {
                byId = new Dictionary<TId, T>();
                foreach (var type in types)
                {
                    byId[type.Id] = type;
                }
            }

            return byId.TryGetValue(id, out var found) ? found : null;
        }
    }
}
