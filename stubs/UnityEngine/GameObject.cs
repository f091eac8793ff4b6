// Stand-in for UnityEngine.GameObject: components, active state, tag, layer, Find; the placeholder rule for GetComponent.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool m_Active = true;
        internal int sceneHandle;
        // A blank placeholder for a prefab or child that isn't written: GetComponent adds what it lacks.
        internal bool placeholder;
        internal int placeholderDepth;
        // A prefab asset (not in any scene): its scripts get no messages until it is instantiated.
        internal bool prefab;
        string m_Tag = "Untagged";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, new Type[0]) { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            sceneHandle = SceneManagement.SceneManager.activeHandle;
            this.components.Add(new Transform { m_GameObject = this });
            EngineLoop.Register(this);
            foreach (Type t in components) AddComponent(t);
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        /// <summary>
        /// This stub stores any integer, while Unity accepts only layers 0 to 31 and logs an error
        /// for any other value.
        /// </summary>
        public int layer { get; set; }
        public bool activeSelf => m_Active;
        public bool activeInHierarchy => !prefab && ActiveChain;
        internal bool ActiveChain => m_Active && !destroyed && (transform.m_Parent == null || transform.m_Parent.gameObject.ActiveChain);

        public string tag
        {
            get { return m_Tag; }
            // This stub accepts any string as the tag, while Unity logs an error for a tag that is
            // not defined in the project's tag manager. CompareTag below also only compares
            // strings, while Unity's logs an error for an undefined tag.
            set { m_Tag = value; }
        }

        public bool CompareTag(string tag) { return m_Tag == tag; }

        public void SetActive(bool value)
        {
            if (m_Active == value) return;
            EngineLoop.ChangeActive(this, () => m_Active = value);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type componentType) { return Add(componentType, false); }

        // Adds a component; on a placeholder its empty serialized references are filled first (as if authored).
        internal Component Add(Type type, bool fill)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(transform is RectTransform)) RectTransform.Replace(transform);
                return transform;
            }
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type r in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (r != null && GetComponent(r) == null) Add(r, fill);
            var c = (Component)Placeholder.New(type);
            c.m_GameObject = this;
            components.Add(c);
            if (fill) Placeholder.Fill(c, placeholderDepth);
            if (activeInHierarchy) EngineLoop.Awaken(c);
            return c;
        }

        internal Component Lookup(Type type, int scope, bool includeInactive)
        {
            Component found = scope < 0 ? Parents(this).Select(g => g.Own(type)).FirstOrDefault(c => c != null)
                : scope > 0 ? Family(this, includeInactive).Select(g => g.Own(type)).FirstOrDefault(c => c != null)
                : Own(type);
            if (found == null && placeholder && !destroyed && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract)
                found = Add(type, true);
            return found;
        }

        Component Own(Type type) { return components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed); }

        internal static IEnumerable<GameObject> Parents(GameObject go)
        {
            for (Transform t = go.transform; t != null; t = t.m_Parent) yield return t.gameObject;
        }

        internal static IEnumerable<GameObject> Family(GameObject go, bool includeInactive)
        {
            if (!includeInactive && !go.ActiveChain) yield break;
            yield return go;
            foreach (Transform child in go.transform.m_Children.ToArray())
                foreach (GameObject g in Family(child.gameObject, includeInactive)) yield return g;
        }

        internal static IEnumerable<T> Many<T>(IEnumerable<GameObject> objects)
        {
            return objects.SelectMany(g => g.components).Where(c => !c.destroyed).OfType<T>();
        }

        public Component GetComponent(Type type) { return Lookup(type, 0, false); }
        public T GetComponent<T>() { return (T)(object)Lookup(typeof(T), 0, false); }
        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)Lookup(typeof(T), 1, includeInactive); }
        /// <summary>
        /// This stub searches the parents whether or not they are active, while Unity's
        /// GetComponentInParent returns components only from active objects.
        /// </summary>
        public T GetComponentInParent<T>() { return (T)(object)Lookup(typeof(T), -1, false); }
        public T[] GetComponents<T>() { return Many<T>(new[] { this }).ToArray(); }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return Many<T>(Family(this, includeInactive)).ToArray(); }

        public void SendMessage(string methodName, object value)
        {
            if (activeInHierarchy) Messages.Send(this, methodName, value);
        }

        // An active object by name, or by path ("a/b"; "/a/b" from a root).
        public static GameObject Find(string name)
        {
            bool fromRoot = name.StartsWith("/");
            string[] parts = name.Trim('/').Split('/');
            string rest = string.Join("/", parts.Skip(1));
            foreach (GameObject go in EngineLoop.gameObjects.ToArray())
            {
                if (!go.activeInHierarchy || go.name != parts[0] || (fromRoot && go.transform.m_Parent != null)) continue;
                Transform t = rest.Length == 0 ? go.transform : go.transform.Find(rest);
                if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
            }
            return null;
        }
    }
}
