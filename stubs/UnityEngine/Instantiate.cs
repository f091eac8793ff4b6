// Object.Instantiate's work: clones a hierarchy with its components, copies serialized fields, remaps references inside it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        internal static Object Clone(Object original, Transform parent, bool worldPositionStays, Action<Transform> place)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                Object asset = (Object)Placeholder.New(original.GetType());
                Copy(original, asset, map);
                asset.name = original.name + "(Clone)";
                EngineLoop.assets.Add(asset);
                Messages.Call(asset, "Awake");
                Messages.Call(asset, "OnEnable");
                return asset;
            }
            GameObject root = Build(source, map);
            foreach (var pair in map.ToList())
                if (pair.Key is Component c && !(c is Transform)) Copy(c, pair.Value, map);
            root.name = source.name + "(Clone)";
            Transform t = root.transform;
            if (parent == null)
            {
                t.m_LocalPosition = source.transform.position;
                t.m_LocalRotation = source.transform.rotation;
            }
            else
            {
                t.m_Parent = parent;
                parent.m_Children.Add(t);
                if (worldPositionStays)
                {
                    t.position = source.transform.position;
                    t.rotation = source.transform.rotation;
                }
            }
            place?.Invoke(t);
            foreach (GameObject g in GameObject.Family(root, false).ToList())
                foreach (Component c in g.components.ToArray())
                    if (g.activeInHierarchy) EngineLoop.Awaken(c);
            return map[original];
        }

        static GameObject Build(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name)
            {
                m_Active = source.m_Active, layer = source.layer, tag = source.tag,
                placeholder = source.placeholder, placeholderDepth = source.placeholderDepth
            };
            map[source] = go;
            Transform from = source.transform;
            if (from is RectTransform r)
            {
                RectTransform.Replace(go.transform);
                var to = (RectTransform)go.transform;
                to.anchorMin = r.anchorMin;
                to.anchorMax = r.anchorMax;
                to.pivot = r.pivot;
                to.sizeDelta = r.sizeDelta;
            }
            go.transform.m_LocalPosition = from.m_LocalPosition;
            go.transform.m_LocalRotation = from.m_LocalRotation;
            go.transform.m_LocalScale = from.m_LocalScale;
            map[from] = go.transform;
            foreach (Component c in source.components.Skip(1).Where(c => !c.destroyed))
            {
                var copy = (Component)Placeholder.New(c.GetType());
                copy.m_GameObject = go;
                if (c is Behaviour b) ((Behaviour)copy).m_Enabled = b.m_Enabled;
                go.components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in from.m_Children)
            {
                Transform t = Build(child.gameObject, map).transform;
                t.m_Parent = go.transform;
                go.transform.m_Children.Add(t);
            }
            return go;
        }

        static void Copy(object from, object to, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in Serialized.Fields(from.GetType(), true))
                f.SetValue(to, Value(f.GetValue(from), map));
        }

        // A serialized value in the clone: references into the cloned hierarchy remapped, lists and serializable objects copied.
        static object Value(object v, Dictionary<Object, Object> map)
        {
            switch (v)
            {
                // Here a null value stays null for every field kind. Unity's serializer does not
                // keep null for these fields, so a Unity clone gets an empty string, an empty
                // array or list, or a new instance of a serializable class instead.
                case null: return null;
                case Object o: return map.TryGetValue(o, out Object mapped) ? mapped : o;
                case string _: return v;
                case Array a:
                    Array arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) arr.SetValue(Value(a.GetValue(i), map), i);
                    return arr;
                case IList list:
                    var copy = (IList)Placeholder.New(v.GetType());
                    foreach (object item in list) copy.Add(Value(item, map));
                    return copy;
            }
            if (v.GetType().IsValueType) return v;
            object n = Placeholder.New(v.GetType());
            Copy(v, n, map);
            return n;
        }
    }
}
