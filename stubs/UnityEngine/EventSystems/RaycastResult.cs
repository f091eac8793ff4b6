// Stand-in for UnityEngine.EventSystems.RaycastResult (Unity 2018/2019): what a UI raycast hit.
namespace UnityEngine.EventSystems
{
    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
    }
}
