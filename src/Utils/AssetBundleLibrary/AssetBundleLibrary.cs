/*
 * Loads the game's asset bundles from the streaming assets folder asynchronously. Each wrapper
 * starts its load when constructed and raises Loaded once the request completes. LoadEssentials
 * counts down the four essential wrappers' Loaded events so it can call back after the last one,
 * and returns a progress view over their load operations. GetInstance shares one library, created
 * on its first call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BRIBEVEL.Kart.App.Loader;
using BRIBEVEL.Kart.Client.UI.Loading;
using UnityEngine;
using Object = UnityEngine.Object;

namespace BRIBEVEL.Kart.Utils.AssetBundleLibrary
{
    /// <summary>
    /// Loads the bundles shipped with the game from the streaming assets folder.
    /// </summary>
    public class AssetBundleLibrary : IAssetBundleLibrary
    {
        /// <summary>
        /// Remote scene bundles are named "scenes_remote_&lt;n&gt;" for n in 1..this.
        /// </summary>
        private const int remoteSceneBundleCount = 2;

        private static AssetBundleLibrary instance;

        public IAssetBundleWrapper BundleCommon { get; private set; }
        public IAssetBundleWrapper BundleKartPrefabs { get; private set; }
        public IAssetBundleWrapper BundleViewPrefabs { get; private set; }
        public IAssetBundleWrapper BundleInitialScenes { get; private set; }
        public IDictionary<int, IAssetBundleWrapper> BundlesRemoteScenes { get; } = new Dictionary<int, IAssetBundleWrapper>();

        public static IAssetBundleLibrary GetInstance()
        {
            return instance ?? (instance = new AssetBundleLibrary());
        }

        public void LoadRemotes()
        {
            // With a count of 2 this fills keys 1 and 2; calling again replaces both entries and
            // starts fresh loads.
            for (var number = 1; number <= remoteSceneBundleCount; number++)
            {
                BundlesRemoteScenes[number] = new AssetBundleWrapper("scenes_remote_" + number);
            }
        }

        public ILoadProgress LoadEssentials(Action onLoaded)
        {
            // The order of these names fixes the indexes read below: 0 is common and 3 is
            // scenes_initial.
            var essentials = new[] { "common", "kart_prefabs", "view_prefabs", "scenes_initial" }
                .Select(name => new AssetBundleWrapper(name)).ToArray();
            BundleCommon = essentials[0];
            BundleKartPrefabs = essentials[1];
            BundleViewPrefabs = essentials[2];
            BundleInitialScenes = essentials[3];

            // Starts at 4 and each bundle's Loaded lowers it by one, so onLoaded runs on the
            // fourth event, once every bundle has finished.
            var pending = essentials.Length;
            foreach (var bundle in essentials)
            {
                bundle.Loaded += () =>
                {
                    if (--pending == 0)
                    {
                        onLoaded();
                    }
                };
            }

            return new LoadProgressMap(essentials.Select(bundle => (ILoadProgress)new AsyncOperationProgress(bundle.Name, bundle.LoadOperation)).ToArray());
        }

        private class AssetBundleWrapper : IAssetBundleWrapper
        {
            private AssetBundle bundle;

            public string Name { get; }
            public AsyncOperation LoadOperation { get; }

            public event Action Loaded;

            public AssetBundleWrapper(string name)
            {
                Name = name;
                var request = AssetBundle.LoadFromFileAsync(Path.Combine(Application.streamingAssetsPath, name));
                LoadOperation = request;
                request.completed += operation =>
                {
                    // Until this runs, bundle is null; a failed load also leaves it null but still
                    // raises Loaded, so it still counts toward the essentials.
                    bundle = request.assetBundle;
                    Loaded?.Invoke();
                };
            }

            public Object LoadAsset(string name)
            {
                // Usable only after Loaded has fired, because bundle is null before then.
                return bundle.LoadAsset(name);
            }

            public bool ContainsScene(string sceneName)
            {
                // Compares the scene's file name without folder or extension, so
                // "Assets/Scenes/Track.unity" matches "Track".
                return bundle != null && bundle.GetAllScenePaths().Any(path => Path.GetFileNameWithoutExtension(path) == sceneName);
            }
        }
    }
}
