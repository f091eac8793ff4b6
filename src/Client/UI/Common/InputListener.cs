using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace BRIBEVEL.Kart.Client.UI.Common
{
    /// <summary>
    /// This class may be used for buttons or clickable images
    /// </summary>
    public class InputListener : MonoBehaviour, IPointerClickHandler
    {
        public Action ClickCallback;

        /// <summary>
        /// Explicit implementation means the event system reaches it only through the interface;
        /// with no callback a click does nothing.
        /// </summary>
        void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
        {
            ClickCallback?.Invoke();
        }
    }
}
