/*
 * Holds the scrollable grid and empty-state text for a consumable inventory list and exposes the
 * grid to a cell controller. Setup performs no work.
 */
using BRIBEVEL.Kart.Client.UI.Common;
using UnityEngine;
using UnityEngine.UI;

namespace BRIBEVEL.Kart.Client.UI.Inventory
{
    public class InventoryConsumableItemView : MonoBehaviour
    {
        #region Serialized Fields

        [Header("Static Text")]
        [SerializeField] private Text emptyText;

        [Header("Others")]
        [SerializeField] private ScrollableCellGrid itemGrid;

        #endregion

        #region Ui Cycle Methods

        public void Setup()
        {
        }
        #endregion

        public CellCollectionView CellCollection => itemGrid;
        public Transform GridContent => itemGrid.Content;
        #region Button Handling

        /// <summary>
        /// The caller decides when to show it; nothing here tracks the cell count.
        /// </summary>
        public void SetEmptyTextVisible(bool visible)
        {
            emptyText.gameObject.SetActive(visible);
        }

        #endregion
    }
}
