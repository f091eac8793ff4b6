/*
 * Implements the click handler with an empty body, so clicks on this object stop here instead of
 * bubbling up to a parent's handler.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace BRIBEVEL.Kart.Client.UI.Common
{
    public class InputBlock : MonoBehaviour, IPointerClickHandler
    {
        void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
        {
        }
    }
}
