// Stand-in for UnityEngine.RectTransform: anchors, pivot and size held as data; rect and corners follow them (no layout).
namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f), m_AnchorMax = new Vector2(0.5f, 0.5f), m_Pivot = new Vector2(0.5f, 0.5f);

        public Vector2 anchorMin { get { return m_AnchorMin; } set { m_AnchorMin = value; } }
        public Vector2 anchorMax { get { return m_AnchorMax; } set { m_AnchorMax = value; } }
        public Vector2 pivot { get { return m_Pivot; } set { m_Pivot = value; } }
        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);

        Rect ParentRect => m_Parent is RectTransform p ? p.rect : new Rect(0f, 0f, 0f, 0f);

        // The pivot's place against the anchors (localPosition holds it, as in the engine).
        Vector2 AnchorReference
        {
            get
            {
                Rect pr = ParentRect;
                return new Vector2(pr.x + pr.width * Mathf.Lerp(m_AnchorMin.x, m_AnchorMax.x, m_Pivot.x),
                    pr.y + pr.height * Mathf.Lerp(m_AnchorMin.y, m_AnchorMax.y, m_Pivot.y));
            }
        }

        public Vector2 anchoredPosition
        {
            get { return (Vector2)localPosition - AnchorReference; }
            set
            {
                Vector2 p = AnchorReference + value;
                localPosition = new Vector3(p.x, p.y, localPosition.z);
            }
        }

        public Rect rect
        {
            get
            {
                Rect pr = ParentRect;
                float w = sizeDelta.x + pr.width * (m_AnchorMax.x - m_AnchorMin.x), h = sizeDelta.y + pr.height * (m_AnchorMax.y - m_AnchorMin.y);
                return new Rect(-m_Pivot.x * w, -m_Pivot.y * h, w, h);
            }
        }

        // Bottom left, top left, top right, bottom right, in world space.
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            Rect r = rect;
            fourCornersArray[0] = TransformPoint(new Vector3(r.x, r.y, 0f));
            fourCornersArray[1] = TransformPoint(new Vector3(r.x, r.y + r.height, 0f));
            fourCornersArray[2] = TransformPoint(new Vector3(r.x + r.width, r.y + r.height, 0f));
            fourCornersArray[3] = TransformPoint(new Vector3(r.x + r.width, r.y, 0f));
        }

        // A UI part on the object: its Transform becomes a RectTransform in the same place of the hierarchy.
        internal static void Replace(Transform t)
        {
            var rt = new RectTransform
            {
                m_GameObject = t.m_GameObject, m_Parent = t.m_Parent, m_Children = t.m_Children, awoken = t.awoken,
                m_LocalPosition = t.m_LocalPosition, m_LocalRotation = t.m_LocalRotation, m_LocalScale = t.m_LocalScale
            };
            t.m_GameObject.components[0] = rt;
            if (rt.m_Parent != null) rt.m_Parent.m_Children[rt.m_Parent.m_Children.IndexOf(t)] = rt;
            foreach (Transform child in rt.m_Children) child.m_Parent = rt;
            // The hierarchy's references to the old Transform (serialized fields) now hold the RectTransform.
            foreach (GameObject g in GameObject.Family(rt.root.gameObject, true))
                foreach (Component c in g.components)
                    foreach (System.Reflection.FieldInfo f in Serialized.Fields(c.GetType(), false))
                        if (ReferenceEquals(f.GetValue(c), t)) f.SetValue(c, rt);
            t.destroyed = true;
        }
    }
}
