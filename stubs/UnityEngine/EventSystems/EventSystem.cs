// Stand-in for UnityEngine.EventSystems.EventSystem (Unity 2018/2019): the current event system and its UI raycast.
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> m_EventSystems = new List<EventSystem>();

        // The first enabled event system, or null.
        public static EventSystem current => m_EventSystems.Count > 0 ? m_EventSystems[0] : null;

        protected override void OnEnable()
        {
            base.OnEnable();
            m_EventSystems.Add(this);
        }

        protected override void OnDisable()
        {
            m_EventSystems.Remove(this);
            base.OnDisable();
        }

        // Every active graphic whose rect holds the pointer's position, unless a canvas group above it
        // lets raycasts through. Nothing is drawn, so the results come in no depth order.
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            foreach (Graphic graphic in FindObjectsOfType<Graphic>())
            {
                if (graphic.IsActive() && graphic.Raycast(eventData.position))
                {
                    raycastResults.Add(new RaycastResult { gameObject = graphic.gameObject });
                }
            }
        }
    }
}
