// Stand-in for UnityEngine.CanvasRenderer (Unity 2018/2019): holds the alpha a graphic is drawn with.
namespace UnityEngine
{
    public sealed class CanvasRenderer : Component
    {
        float m_Alpha = 1f;

        public void SetAlpha(float alpha) { m_Alpha = alpha; }

        public float GetAlpha() { return m_Alpha; }
    }
}
