// How Resources and AssetBundle find shipped assets under the asset folder (KART_ASSETS_DIR); the rest are blank placeholders.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    internal static class AssetFiles
    {
        static readonly Dictionary<(string, string, Type), Object> loaded = new Dictionary<(string, string, Type), Object>();
        static readonly Dictionary<string, Type> scripts = new Dictionary<string, Type>();

        // <asset folder>/<folder>/<path>.<ext>, or the file named exactly so.
        internal static string Find(string folder, string path)
        {
            string full = Path.Combine(KartSettings.AssetsDir, folder, path);
            if (File.Exists(full)) return full;
            string dir = Path.GetDirectoryName(full);
            if (!Directory.Exists(dir)) return null;
            return Directory.GetFiles(dir, Path.GetFileName(full) + ".*").OrderBy(f => f, StringComparer.Ordinal).FirstOrDefault();
        }

        // A shipped file is a TextAsset, or for a data asset type its JSON read with JsonUtility's rules, or a
        // prefab in its plainest form (Placeholder.Prefab). Not shipped: a prefab is a blank placeholder (with the component asked for), another asset a blank
        // one, a text none. The same object is given for the same path and type.
        internal static Object Load(string folder, string path, Type type)
        {
            var key = (folder, path, type);
            if (loaded.TryGetValue(key, out Object cached) && cached) return cached;
            string file = Find(folder, path);
            string name = Path.GetFileNameWithoutExtension(path);
            Type script = file != null && file.EndsWith(".json") ? ScriptType(file) : null;
            if (type == typeof(Object) && script != null) type = typeof(Component).IsAssignableFrom(script) ? typeof(GameObject) : script;
            bool prefab = type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type);
            Object asset;
            if (prefab || (type == typeof(Object) && file == null))
            {
                GameObject go;
                if (prefab && script != null && typeof(Component).IsAssignableFrom(script))
                    using (var doc = System.Text.Json.JsonDocument.Parse(File.ReadAllText(file))) go = Placeholder.Prefab(name, doc.RootElement, null);
                else go = Placeholder.Create(name);
                asset = prefab && type != typeof(GameObject) ? go.Lookup(type, 0, false) : go;
            }
            else if (file != null && (type == typeof(Object) || type == typeof(TextAsset)))
                asset = new TextAsset(File.ReadAllBytes(file));
            else if (type == typeof(TextAsset) || type.IsAbstract)
                return null;
            else if (file != null && file.EndsWith(".json"))
                asset = Placeholder.Asset(type, a =>
                {
                    var outer = JsonUtility.references;
                    JsonUtility.references = (other, t) => Load(folder, other, t);
                    try { JsonUtility.FromJsonOverwrite(File.ReadAllText(file), a); }
                    finally { JsonUtility.references = outer; }
                    Placeholder.Fill(a, 0);
                });
            else
                asset = Placeholder.Asset(type, a => Placeholder.Fill(a, 0));
            if (asset != null) asset.name = name;
            return loaded[key] = asset;
        }

        // A data asset file, or a prefab's in its plainest form, names its class (the prefab's root component) in
        // "m_Script", as a Unity .asset file does, so an untyped load knows it. An object reference in a data asset is
        // the name of another asset of its bundle.
        static Type ScriptType(string file)
        {
            using (var doc = System.Text.Json.JsonDocument.Parse(File.ReadAllText(file)))
            {
                if (doc.RootElement.ValueKind != System.Text.Json.JsonValueKind.Object ||
                    !doc.RootElement.TryGetProperty("m_Script", out var script)) return null;
                return Script(script.GetString());
            }
        }

        // A data asset's or a component's class by its full or short name.
        internal static Type Script(string typeName)
        {
            if (!scripts.TryGetValue(typeName, out Type type))
                scripts[typeName] = type = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetTypes())
                    .FirstOrDefault(t => (typeof(ScriptableObject).IsAssignableFrom(t) || typeof(Component).IsAssignableFrom(t)) && (t.FullName == typeName || t.Name == typeName));
            return type;
        }
    }
}
