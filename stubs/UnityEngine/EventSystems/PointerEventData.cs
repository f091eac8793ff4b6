// Stand-in for UnityEngine.EventSystems.PointerEventData (Unity 2018/2019): where the pointer is and what it drags.
namespace UnityEngine.EventSystems
{
    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public Vector2 position { get; set; }

        public GameObject pointerDrag { get; set; }
    }
}
