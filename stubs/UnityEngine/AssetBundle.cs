// Stand-in for UnityEngine.AssetBundle: a bundle is the folder <asset folder>/AssetBundles/<bundle name>.
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        string folder;

        // The bundle named by the file name of the path (always there: assets not shipped are blank placeholders).
        public static AssetBundle LoadFromFile(string path)
        {
            string bundle = Path.GetFileName(path);
            return new AssetBundle { folder = Path.Combine("AssetBundles", bundle), name = bundle };
        }

        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            var request = new AssetBundleCreateRequest();
            request.Schedule(() => true, () => request.m_AssetBundle = LoadFromFile(path));
            return request;
        }

        public Object LoadAsset(string name) { return LoadAsset(name, typeof(Object)); }

        public T LoadAsset<T>(string name) where T : Object { return (T)LoadAsset(name, typeof(T)); }

        public Object LoadAsset(string name, Type type) { return AssetFiles.Load(folder, name, type); }

        public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object { return LoadAssetAsync(name, typeof(T)); }

        public AssetBundleRequest LoadAssetAsync(string name, Type type)
        {
            var request = new AssetBundleRequest();
            request.Schedule(() => true, () => request.m_Asset = LoadAsset(name, type));
            return request;
        }

        // The scenes shipped in the bundle folder as <scene name>.unity files.
        public string[] GetAllScenePaths()
        {
            string dir = Path.Combine(KartSettings.AssetsDir, folder);
            return Directory.Exists(dir) ? Directory.GetFiles(dir, "*.unity").Select(Path.GetFileName).ToArray() : new string[0];
        }

        public bool isStreamedSceneAssetBundle => GetAllScenePaths().Length > 0;

        public void Unload(bool unloadAllLoadedObjects) { destroyed = true; }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        internal AssetBundle m_AssetBundle;

        public AssetBundle assetBundle => m_AssetBundle;
    }

    public class AssetBundleRequest : ResourceRequest
    {
        public Object[] allAssets => asset == null ? new Object[0] : new[] { asset };
    }
}
