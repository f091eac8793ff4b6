// Stand-in for UnityEngine.UI.LayoutRebuilder (Unity 2018/2019): nothing is laid out, so there is nothing to rebuild.
namespace UnityEngine.UI
{
    public class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }
}
