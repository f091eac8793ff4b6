/*
 * Controller for the request block overlay: it passes the text and background choice to its view
 * and adds nothing when presented or dismissed.
 */
using BRIBEVEL.Kart.Utils;
using UnityEngine;
using UnityEngine.UI;
using BRIBEVEL.Kart.Client.UI.Framework;
using BRIBEVEL.Kart.Client.UI.MainMenu;

namespace BRIBEVEL.Kart.Client.UI.Common
{
    public class RequestBlockViewController : CloseableViewController<RequestBlockView>
    {
        public RequestBlockViewController(GameObject viewPrefab) : base(viewPrefab)
        {
            // The back button leaves this overlay open.
            CloseOnBackPress = false;
        }

        public void Setup(string text, bool opaque)
        {
            View.Setup(text, opaque);
        }

        public override void OnPresent()
        {
        }

        public override void OnDismiss()
        {
        }
    }
}
