// Stand-in for UnityEngine.TextAnchor (Unity 2018/2019).
namespace UnityEngine
{
    public enum TextAnchor
    {
        UpperLeft, MiddleLeft = 3, MiddleCenter
    }
}
