/*
 * Makes a UI element follow the pointer while it is dragged, and puts it back where it started
 * unless a drop moved it under another parent. OnBeginDrag records the starting parent and local
 * position, OnDrag moves the element, and OnEndDrag uses the recorded values.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace BRIBEVEL.Kart.Client.UI.Common
{
    /// <summary>
    /// This class is a reusable element for supporting drag input to ScrollRects and item adders.
    /// </summary>
    public class InputDragHandler : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler
    {
        private Transform  startParent;
        private Vector2    startLocalPosition;
        private CanvasGroup canvasGroup;

        void Awake()
        {
            // A CanvasGroup must be on the same object, or OnBeginDrag and OnEndDrag throw.
            canvasGroup = GetComponent<CanvasGroup>();
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            startParent        = transform.parent;
            startLocalPosition = transform.localPosition;
            // Turning off raycast blocking lets the object under the pointer, not the dragged
            // element, receive the drop.
            canvasGroup.blocksRaycasts = false;
        }

        public void OnDrag(PointerEventData eventData)
        {
            transform.position = eventData.position;
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            canvasGroup.blocksRaycasts = true;
            // An unchanged parent means no drop handler took the element, so it returns to its
            // recorded position.
            if (startParent == transform.parent)
            {
                transform.localPosition = startLocalPosition;
            }
        }
    }
}
