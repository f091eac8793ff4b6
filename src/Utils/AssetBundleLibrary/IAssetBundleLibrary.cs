using System;
using System.Collections.Generic;
using BRIBEVEL.Kart.App.Loader;

namespace BRIBEVEL.Kart.Utils.AssetBundleLibrary
{
    /// <summary>
    /// The game's asset bundles: the essential ones the game waits for at start, and the remote
    /// scene bundles, keyed by a track's bundle number, that load in the background.
    /// </summary>
    public interface IAssetBundleLibrary
    {
        IAssetBundleWrapper BundleCommon { get; }
        IAssetBundleWrapper BundleKartPrefabs { get; }
        IAssetBundleWrapper BundleViewPrefabs { get; }
        IAssetBundleWrapper BundleInitialScenes { get; }
        IDictionary<int, IAssetBundleWrapper> BundlesRemoteScenes { get; }

        void LoadRemotes();

        /// <summary>
        /// Calls back on a later frame, once every essential bundle is loaded.
        /// </summary>
        ILoadProgress LoadEssentials(Action onLoaded);
    }
}
