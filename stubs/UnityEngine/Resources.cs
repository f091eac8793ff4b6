// Stand-in for UnityEngine.Resources, ResourceRequest and TextAsset: shipped files under <asset folder>/Resources.
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;

        public TextAsset() : this("") { }
        public TextAsset(string text) { m_Bytes = Encoding.UTF8.GetBytes(text); }
        internal TextAsset(byte[] bytes) { m_Bytes = bytes; }

        public byte[] bytes => m_Bytes;
        public string text => Encoding.UTF8.GetString(m_Bytes);
        public override string ToString() { return text; }
    }

    public class ResourceRequest : AsyncOperation
    {
        internal Object m_Asset;

        public Object asset => m_Asset;
    }

    public static class Resources
    {
        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        public static Object Load(string path, Type systemTypeInstance) { return AssetFiles.Load("Resources", path, systemTypeInstance); }

        public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }

        public static ResourceRequest LoadAsync(string path, Type type)
        {
            var request = new ResourceRequest();
            request.Schedule(() => true, () => request.m_Asset = Load(path, type));
            return request;
        }

        // All loaded objects of the type, inactive ones and assets included.
        public static Object[] FindObjectsOfTypeAll(Type type)
        {
            return EngineLoop.AllObjects(true).Where(o => type.IsInstanceOfType(o)).ToArray();
        }

        /// <summary>
        /// Nothing is unloaded here, unlike Unity, which frees assets no longer referenced; the
        /// operation only completes.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation().Schedule(() => true, null); }
    }
}
