// Stand-in for UnityEngine.EventSystems.BaseEventData (Unity 2018/2019).
namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
        protected readonly EventSystem m_EventSystem;

        /// <summary>
        /// This stub keeps only the event system; Unity's class also exposes selectedObject and
        /// currentInputModule.
        /// </summary>
        public BaseEventData(EventSystem eventSystem) { m_EventSystem = eventSystem; }
    }
}
