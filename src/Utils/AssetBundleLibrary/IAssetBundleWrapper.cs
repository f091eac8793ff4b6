using System;
using UnityEngine;
using Object = UnityEngine.Object;

namespace BRIBEVEL.Kart.Utils.AssetBundleLibrary
{
    /// <summary>
    /// One asset bundle, usable once Loaded has fired.
    /// </summary>
    public interface IAssetBundleWrapper
    {
        AsyncOperation LoadOperation { get; }

        event Action Loaded;

        Object LoadAsset(string name);

        /// <summary>
        /// True once the bundle is loaded and holds the scene.
        /// </summary>
        bool ContainsScene(string sceneName);
    }
}
