/*
 * Unity view for the rank item list: it exposes the scrollable grid as the cell collection and its
 * content as the parent of the cell views, and it can show an empty-state text.
 */
using I2.Loc;
using BRIBEVEL.Kart.Client.UI.Common;
using UnityEngine;
using UnityEngine.UI;

namespace BRIBEVEL.Kart.Client.UI.Inventory
{
    public class InventoryRankItemView : MonoBehaviour
    {
        [Header("Static Text")] [SerializeField]
        private Text emptyText;

        [Header("Others")] [SerializeField] private ScrollableCellGrid itemGrid;
        public CellCollectionView CellCollection => itemGrid;

        public Transform GridContent => itemGrid.Content;

        public void Setup()
        {
        }

        public void SetEmptyTextVisible(bool visible)
        {
            emptyText.gameObject.SetActive(visible);
        }
    }
}
