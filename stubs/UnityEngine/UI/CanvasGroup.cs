// Stand-in for UnityEngine.CanvasGroup (Unity 2018/2019): alpha and raycast blocking of a UI subtree.
namespace UnityEngine
{
    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;

        public bool blocksRaycasts { get; set; } = true;
    }
}
