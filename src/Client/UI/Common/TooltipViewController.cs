/*
 * Shows a tooltip next to a UI element. Attach toggles it and OnPresent starts the five-second
 * auto-close. CustomClose and OnDismiss both clear attachedTo, so the next Attach shows the
 * tooltip again.
 */
using BRIBEVEL.Kart.Client.UI.Framework;
using UnityEngine;

namespace BRIBEVEL.Kart.Client.UI.Common
{
    public class TooltipViewController : CloseableViewController<TooltipView>
    {
        private RectTransform attachedTo;

        public TooltipViewController(GameObject viewPrefab) : base(viewPrefab)
        {
            CloseOnBackPress = true;
            attachedTo = null;
        }
        
        public void Attach(RectTransform rt)
        {
            // Attaching to the element the tooltip already sits on closes it, so tapping the same
            // button twice hides the tooltip.
            if (rt == attachedTo)
            {
                CustomClose();
            }
            else
            {
                attachedTo = rt;
                Vector3[] worldCorners = new Vector3[4];
                rt.GetWorldCorners(worldCorners);
                // GetWorldCorners fills bottom-left, top-left, top-right, bottom-right, so index 1
                // pins the tooltip rect to the element's top-left corner.
                View.ViewUi.position = worldCorners[1];
                View.FadeIn();
            }
        }

        public void Setup(string title, string subtitle, string text)
        {
            View.SetTitle(title);
            View.SetSubtitle(subtitle);
            View.SetText(text);
        }

        public override void OnPresent()
        {
            View.StartAutoClose(CustomClose);
        }

        public override void OnDismiss()
        {
            attachedTo = null;
        }

        private void CustomClose()
        {
            attachedTo = null;
            Close(false, true);
        }
    }
}
