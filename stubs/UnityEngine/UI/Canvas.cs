// Stand-in for UnityEngine.Canvas (Unity 2018/2019): holds its sorting order; nothing is drawn.
namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        public int sortingOrder { get; set; }

        // Nothing is laid out or drawn, so there is nothing to bring up to date.
        public static void ForceUpdateCanvases() { }
    }
}
