/*
 * Store view that gives controllers its scrollable cell grid and the grid's content transform. It
 * also toggles a localized placeholder text that is shown when the grid is empty.
 */
using BRIBEVEL.Kart.Client.UI.Common;
using BRIBEVEL.Kart.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace BRIBEVEL.Kart.Client.UI.Store
{
    /// <summary>
    /// Base view for store popup that takes cell collections as children.
    /// </summary>
    public class StoreItemsView : MonoBehaviour
    {
        [Header("Others")]
        [SerializeField]
        private ScrollableCellGrid itemGrid = default;

        [SerializeField]
        private Text noItemView = default;

        public CellCollectionView CellCollection
        {
            get { return itemGrid; }
        }

        public Transform GridContent
        {
            get { return itemGrid.Content; }
        }

        private void Awake()
        {
            // The placeholder is localized once, when the component wakes.
            noItemView.text = Localization.Get("no_item_to_show_text");
        }

        public void SetNoItemViewEnabled(bool isEnabled)
        {
            // A missing placeholder reference is tolerated, so the toggle then does nothing.
            if (noItemView == null)
            {
                return;
            }
            noItemView.gameObject.SetActive(isEnabled);
        }
    }
}
