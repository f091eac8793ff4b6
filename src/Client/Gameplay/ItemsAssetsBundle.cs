/*
 * Asset listing item prefabs, each with a pool size, exposed read-only through Map. Editor
 * validation drops null entries from the list.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

namespace BRIBEVEL.Kart.Client.Gameplay
{
    [CreateAssetMenu]
    public class ItemsAssetsBundle : ScriptableObject
    {
        [Serializable]
        public class PrefabData
        {
            public UnityEngine.Object Prefab;
            public int PoolSize;
        }

        [SerializeField] private List<PrefabData> objects;
        public IEnumerable<PrefabData> Map => objects;

        [Conditional("UNITY_ASSERTIONS")]
        private void OnValidate()
        {
            objects.RemoveAll((item) => item == null);
        }
    }
}
