/*
 * Moves a top bar under the holder rect. Passing false keeps the bar's local layout values instead
 * of its world position.
 */
using BRIBEVEL.Kart.Client.UI.MainMenu;
using UnityEngine;

namespace BRIBEVEL.Kart.Client.UI.Common
{
    public class TopBarHolderView : MonoBehaviour
    {
        [SerializeField] private RectTransform topBarHolder;

        public void SetTopBar(TopBarView topBar)
        {
            topBar.transform.SetParent(topBarHolder, false);
        }
    }
}
