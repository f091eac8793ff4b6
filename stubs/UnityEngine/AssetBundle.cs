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

        public Object LoadAsset(string name, Type type) { return AssetFiles.Load(folder, name, type); }

        // The scenes shipped in the bundle folder as <scene name>.unity files.
        public string[] GetAllScenePaths()
        {
            string dir = Path.Combine(KartSettings.AssetsDir, folder);
            return Directory.Exists(dir) ? Directory.GetFiles(dir, "*.unity").Select(Path.GetFileName).ToArray() : new string[0];
        }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        internal AssetBundle m_AssetBundle;

        public AssetBundle assetBundle => m_AssetBundle;
    }
}
