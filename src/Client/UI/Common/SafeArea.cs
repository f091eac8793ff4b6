/*
 * Fits the attached RectTransform to the device's safe area by turning Screen.safeArea, given in
 * pixels, into normalised anchors once at Start. conformX and conformY let either axis ignore the
 * safe area and span the whole screen.
 */
using UnityEngine;

namespace BRIBEVEL.Kart.Client.UI.Common
{
    public class SafeArea : MonoBehaviour
    {
        enum SimDevice
        {
            None,
            iPhoneX,
            iPhoneXsMax
        }
        RectTransform panel;

        //the constantly refreshing Safe Area values...
        Rect lastSafeArea = new Rect(0, 0, 0, 0);

        //... and some hardcoded safe area values for specific iOS devices

        //iPhoneX
        readonly Rect[] NSA_iPhoneX = new Rect[] {
        new Rect(0f, 102f/2436, 1f, 2202f/2436),		// Portrait
        new Rect(132f/2436, 63f/1125, 2172f/2436, 1062f/1125)	// Landscape
    };

        //iPhoneXsMax
        readonly Rect[] NSA_iPhoneXsMax = new Rect[] {
        new Rect(0f, 102f/2688, 1f, 2454f/2688),		// Portrait
        new Rect(132f/2688, 63f/1242, 2424f/2688, 1179f/1242)	// Landscape
    };

        [SerializeField]
        private bool conformX = true;
        [SerializeField]
        private bool conformY = true;

        void Awake()
        {
            // The panel is this object's own RectTransform, so the component has to sit on a UI
            // element.
            panel = GetComponent<RectTransform>();
            lastSafeArea = new Rect(0, 0, 0, 0);
        }

        void Start()
        {
            Refresh();
        }

        void Refresh()
        {
            ApplySafeArea(GetSafeArea());
        }

        Rect GetSafeArea()
        {
            return Screen.safeArea;
        }

        void ApplySafeArea(Rect r)
        {
            // Does nothing when the rect matches the last one applied. lastSafeArea stores the raw
            // safe area, before any axis override.
            if (lastSafeArea == r) return;

            lastSafeArea = r;

            if (!conformX)
            {
                r.x = 0;
                r.width = Screen.width;
            }

            if (!conformY)
            {
                r.y = 0;
                r.height = Screen.height;
            }

            // Pixels become anchor fractions from 0 to 1: a 1000 × 2000 screen with safe y 100 and
            // height 1800 gives vertical anchors from 0.05 to 0.95.
            Vector2 anchorMin = r.position;
            Vector2 anchorMax = r.position + r.size;
            anchorMin.x /= Screen.width;
            anchorMin.y /= Screen.height;
            anchorMax.x /= Screen.width;
            anchorMax.y /= Screen.height;
            panel.anchorMin = anchorMin;
            panel.anchorMax = anchorMax;
        }
    }
}
