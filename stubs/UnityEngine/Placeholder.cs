// The stand-in's own placeholders (not a Unity API): blank objects for the prefabs, scene content, children and art that aren't written (a component looked up on one is added to it), prefabs shipped in their plainest form, and Unity's rule of which fields are serialized.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;

namespace UnityEngine
{
    public static class Placeholder
    {
        // How deep placeholder children are made for the references of placeholder components.
        const int MaxDepth = 3;

        // A blank prefab standing for one that isn't shipped: GetComponent<T> on it (or on its clones) adds a T.
        public static GameObject Create(string name) { return Create(name, null, 0); }

        // Under a scene object the placeholder is a scene child; otherwise it is a prefab asset, in no scene.
        static GameObject Create(string name, Transform parent, int depth)
        {
            var go = new GameObject(name) { placeholder = true, placeholderDepth = depth, prefab = parent == null || parent.gameObject.prefab };
            if (go.prefab) go.sceneHandle = 0;
            if (parent != null) go.transform.SetParent(parent, false);
            return go;
        }

        // A blank child of a placeholder reached by index; made on demand, so it counts at its parent's depth.
        internal static GameObject Child(Transform parent) { return Create("Child", parent, parent.gameObject.placeholderDepth); }

        // A scene loaded by name is blank too: a component the game looks up and finds nowhere (generic FindObjectOfType,
        // Camera.main) is on a blank object of the newest such scene, as if authored there; null when none is loaded.
        internal static Component InScene(Type type, string tag)
        {
            int scene = SceneManagement.SceneManager.placeholders.LastOrDefault();
            if (scene == 0 || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract) return null;
            var go = new GameObject(type.Name) { placeholder = true, sceneHandle = scene, tag = tag };
            return go.Add(type, true);
        }

        // A new instance by the class's parameterless constructor of any access, or with none run if it has none.
        internal static object New(Type type)
        {
            ConstructorInfo ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(type);
        }

        // A prefab shipped in its plainest form (AssetFiles): an object holding just what its file names, so a lookup
        // of a component it lacks finds none. The file is the root object: "m_Script" names its first component, whose
        // fields follow; "m_Components" lists more components in that form, "m_Children" child objects (named by
        // "m_Name") in that form; "m_Tag" and "m_Layer" (a layer's name) are the object's.
        internal static GameObject Prefab(string name, JsonElement e, Transform parent)
        {
            var go = new GameObject(name) { prefab = true, sceneHandle = 0 };
            if (parent != null) go.transform.SetParent(parent, false);
            if (e.TryGetProperty("m_Tag", out JsonElement tag)) go.tag = tag.GetString();
            if (e.TryGetProperty("m_Layer", out JsonElement layer)) go.layer = LayerMask.NameToLayer(layer.GetString());
            if (e.TryGetProperty("m_Children", out JsonElement children))
                foreach (JsonElement child in children.EnumerateArray()) Prefab(child.GetProperty("m_Name").GetString(), child, go.transform);
            var parts = new List<JsonElement> { e };
            if (e.TryGetProperty("m_Components", out JsonElement more)) parts.AddRange(more.EnumerateArray());
            foreach (JsonElement part in parts)
                if (part.TryGetProperty("m_Script", out JsonElement script)) Shape(go.AddComponent(AssetFiles.Script(script.GetString())), part);
            return go;
        }

        // A component's fields read with JsonUtility's rules, a reference given as a string being the child at that
        // path (or its component of the field's type); an engine component's properties by name. An array of
        // components given as N objects is N blank placeholder children, and references left empty are blank ones.
        static void Shape(Component c, JsonElement json)
        {
            var outer = JsonUtility.references;
            JsonUtility.references = (path, type) =>
            {
                Transform child = c.transform.Find(path);
                return type == typeof(GameObject) ? child.gameObject : (Object)child.GetComponent(type);
            };
            try { JsonUtility.Read(json, c); }
            finally { JsonUtility.references = outer; }
            foreach (JsonProperty p in json.EnumerateObject())
            {
                PropertyInfo property = c.GetType().Assembly == typeof(Object).Assembly ? c.GetType().GetProperty(p.Name) : null;
                if (property != null && property.CanWrite) property.SetValue(c, JsonUtility.Value(p.Value, property.PropertyType, property.GetValue(c)));
            }
            foreach (FieldInfo f in Serialized.Fields(c.GetType(), false))
            {
                Type item = f.FieldType.GetElementType();
                if (item == null || !typeof(Component).IsAssignableFrom(item) || !json.TryGetProperty(f.Name, out JsonElement v)) continue;
                Array pieces = Array.CreateInstance(item, v.GetArrayLength());
                for (int i = 0; i < pieces.Length; i++) pieces.SetValue(Blank(item, c.transform, f.Name, c.gameObject.placeholderDepth + 1), i);
                f.SetValue(c, pieces);
            }
            Fill(c, c.gameObject.placeholderDepth);
        }

        // A blank asset (Sprite, Material, AudioClip, Texture2D, a ScriptableObject...), known to the Find calls;
        // init fills it; then a ScriptableObject gets Awake and OnEnable.
        internal static Object Asset(Type type, Action<Object> init = null)
        {
            var o = (Object)New(type);
            o.name = "";
            init?.Invoke(o);
            EngineLoop.assets.Add(o);
            Messages.Call(o, "Awake");
            Messages.Call(o, "OnEnable");
            return o;
        }

        // Fills the empty serialized fields of a component (or an asset or serializable object) with blank values;
        // a [HideInInspector] field, which no prefab sets, stays as it is.
        internal static void Fill(object target, int depth)
        {
            Transform owner = (target as Component)?.transform;
            foreach (FieldInfo f in Serialized.Fields(target.GetType(), false))
                if (f.GetValue(target) == null && !f.IsDefined(typeof(HideInInspector))) f.SetValue(target, Blank(f.FieldType, owner, f.Name, depth + 1));
        }

        // GameObject or component: a placeholder child (to MaxDepth); asset: a blank one; array or list: one blank
        // piece of art (the code indexes its skyboxes and sprites), else empty; string: empty; serializable class: a new one, filled.
        static object Blank(Type type, Transform owner, string name, int depth)
        {
            if (type == typeof(string)) return "";
            bool isList = type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>);
            if (type.IsArray || isList)
            {
                Type item = isList ? type.GetGenericArguments()[0] : type.GetElementType();
                bool art = item.Assembly == typeof(Object).Assembly && typeof(Object).IsAssignableFrom(item) && !item.IsAbstract
                    && item != typeof(GameObject) && !typeof(Component).IsAssignableFrom(item);
                Array pieces = Array.CreateInstance(item, art ? 1 : 0);
                if (art) pieces.SetValue(Asset(item), 0);
                return isList ? Activator.CreateInstance(type, pieces) : pieces;
            }
            if (type.IsAbstract || type.IsInterface) return null;
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                if (depth > MaxDepth) return null;
                GameObject child = Create(name, owner, depth);
                return type == typeof(GameObject) ? child : child.Add(type, true);
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                return Asset(type, a => { if (a is ScriptableObject && depth <= MaxDepth) Fill(a, depth); });
            }
            if (!Serialized.IsSerializable(type) || type.IsValueType || depth > MaxDepth) return null;
            object value = New(type);
            Fill(value, depth);
            return value;
        }
    }

    // Unity's serialization rule: public or [SerializeField] instance fields, not [NonSerialized] or readonly, of
    // a serializable type. The engine's own classes hold their state in fields of any access.
    internal static class Serialized
    {
        static readonly Assembly engine = typeof(Object).Assembly;
        static readonly HashSet<Type> core = new HashSet<Type>
        {
            typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(ScriptableObject),
            typeof(GameObject), typeof(Transform), typeof(RectTransform), typeof(object), typeof(ValueType)
        };

        internal static IEnumerable<FieldInfo> Fields(Type type, bool engineState)
        {
            for (Type t = type; t != null && !core.Contains(t); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || (f.Attributes & FieldAttributes.NotSerialized) != 0 || !IsSerializable(f.FieldType)) continue;
                    if (f.IsPublic || f.IsDefined(typeof(SerializeField)) || (engineState && t.Assembly == engine)) yield return f;
                }
        }

        internal static bool IsSerializable(Type type)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type)) return true;
            if (type.IsArray) return type.GetArrayRank() == 1 && IsSerializable(type.GetElementType());
            if (type.IsGenericType) return type.GetGenericTypeDefinition() == typeof(List<>) && IsSerializable(type.GetGenericArguments()[0]);
            if (type.IsInterface || type.IsPointer || type == typeof(IntPtr) || typeof(Delegate).IsAssignableFrom(type)) return false;
            return type.Assembly == engine || (type.IsDefined(typeof(SerializableAttribute), false) && type.Assembly != typeof(object).Assembly);
        }
    }
}
