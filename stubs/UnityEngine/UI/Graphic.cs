// Stand-in for UnityEngine.UI.Graphic (Unity 2018/2019): colour, canvas renderer alpha and mesh building; nothing is drawn.
using System.Collections;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(CanvasRenderer))]
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] private Color m_Color = Color.white;
        private CanvasRenderer m_CanvasRenderer;
        private IEnumerator m_AlphaTween;

        public virtual Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        public RectTransform rectTransform => transform as RectTransform;

        public CanvasRenderer canvasRenderer
        {
            get
            {
                if (m_CanvasRenderer == null) m_CanvasRenderer = GetComponent<CanvasRenderer>();
                return m_CanvasRenderer;
            }
        }

        // Nothing is drawn, so the mesh is built at once where Unity builds it before the frame renders.
        public virtual void SetVerticesDirty()
        {
            if (IsActive()) OnPopulateMesh(new VertexHelper());
        }

        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
        }

        // Fades the canvas renderer's alpha over the frames; at once when the object is inactive.
        public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            if (m_AlphaTween != null) StopCoroutine(m_AlphaTween);
            m_AlphaTween = null;
            float from = canvasRenderer.GetAlpha();
            if (from == alpha) return;
            if (!gameObject.activeInHierarchy)
            {
                canvasRenderer.SetAlpha(alpha);
                return;
            }
            m_AlphaTween = TweenAlpha(from, alpha, duration, ignoreTimeScale);
            StartCoroutine(m_AlphaTween);
        }

        private IEnumerator TweenAlpha(float from, float to, float duration, bool ignoreTimeScale)
        {
            float elapsedTime = 0f;
            while (elapsedTime < duration)
            {
                elapsedTime += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
                canvasRenderer.SetAlpha(Mathf.Lerp(from, to, Mathf.Clamp01(elapsedTime / duration)));
                yield return null;
            }
            canvasRenderer.SetAlpha(to);
        }

        // True when the point lies inside this graphic's rect and no canvas group above lets raycasts through.
        internal bool Raycast(Vector2 sp)
        {
            RectTransform rt = rectTransform;
            if (rt == null) return false;
            Vector3[] corners = new Vector3[4];
            rt.GetWorldCorners(corners);
            if (sp.x < corners[0].x || sp.x > corners[2].x || sp.y < corners[0].y || sp.y > corners[2].y) return false;
            for (Transform t = transform; t != null; t = t.parent)
            {
                foreach (CanvasGroup group in t.GetComponents<CanvasGroup>())
                {
                    if (group.enabled && !group.blocksRaycasts) return false;
                }
            }
            return true;
        }
    }
}
