using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace BRIBEVEL.Kart.Client.UI.Common
{
    /// <summary>
    /// This class is a reusable element for supporting drop input to ScrollRects and item adders.
    /// </summary>
    public class InputDropHandler : MonoBehaviour, IDropHandler
    {
        [SerializeField] private int  index;
        [SerializeField] private bool dynamicCapacity; // Amount of free space depends on how many elements there already are
        [SerializeField] private Transform proxy; // Almost never used. For ease of animation, it may be necessary for the parent of elements to be in another place

        private int Capacity = 1;

        private Transform DropParent
        {
            // Children are counted under proxy when it is set.
            get => proxy != null ? proxy : transform;
        }

        public Action<DropContext> DropSignal;

        public void OnDrop(PointerEventData eventData)
        {
            // A refused drop leaves the parent unchanged, so the drag handler returns the item to
            // its start.
            if (IsMaxCapacity)
                return;

            GameObject obj = eventData.pointerDrag;
            // This class never reparents; moving the dropped object is up to DropSignal
            // subscribers.
            DropSignal?.Invoke(new DropContext { SlotIndex = index, DroppedObject = obj });
        }

        /// <summary>
        /// With dynamicCapacity the slot never refuses. Otherwise it is full once DropParent holds
        /// Capacity children, e.g. one child against a capacity of 1.
        /// </summary>
        private bool IsMaxCapacity { get => !dynamicCapacity && (DropParent.childCount >= Capacity); }
    }

    public class DropContext
    {
        public int        SlotIndex;
        public GameObject DroppedObject;
    }
}
