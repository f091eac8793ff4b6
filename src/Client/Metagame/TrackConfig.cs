/*
 * Defines track data keyed by string id, each with a scene name, a remote bundle number and a
 * thumbnail. The tracks are kept in a map that a ScriptableObject wrapper exposes as an
 * editor-created asset, which AssetsConfig loads.
 */
using System;
using BRIBEVEL.Kart.Utils;
using BRIBEVEL.Kart.Utils.TypeId;
using UnityEngine;

namespace BRIBEVEL.Kart.Client.Metagame
{
    [Serializable]
    public class TrackDataMap : TypeIdMap<string, TrackData>
    {
        /// <summary>
        /// The map is built from the given array of tracks.
        /// </summary>
        public TrackDataMap(TrackData[] types) : base(types) { }
    }

    [Serializable]
    public class TrackData : TypeId<string>
    {
        [SerializeField] private string sceneName;
        [SerializeField] private int remoteBundleNum;
        [SerializeField] private Sprite thumbnail;

        public string SceneName => sceneName;
        public int BundleNumber => remoteBundleNum;
        public Sprite Thumbnail => thumbnail;

        public TrackData(string name, string id) : base(name, id) { }
    }

    [CreateAssetMenu(menuName = "Kart/Track Data Map")]
    public class TrackDataMapAsset : ScriptableObjectWrapper<TrackDataMap> { }
}
