/*
 * Holds an array of cell views for access by index, and clears them by destroying each child of a
 * content transform. ResetCellViews only stores the array and neither creates nor parents cells.
 */
using BRIBEVEL.Kart.Utils;
using UnityEngine;

namespace BRIBEVEL.Kart.Client.UI.Common
{
    public abstract class CellCollectionView : MonoBehaviour
    {
        protected CellView[] cellViews;

        public abstract void ResetCellViews(CellView[] cells);
        public abstract void ClearCellViews();

        /// <summary>
        /// Cell and Count read the stored array directly, so ResetCellViews or CellViews must be
        /// set first.
        /// </summary>
        public CellView Cell(int index)
        {
            return cellViews[index];
        }

        public int Count => cellViews.Length;
    }

    public class ScrollableCellGrid : CellCollectionView
    {
        [SerializeField]
        private Transform content;

        public CellView[] CellViews
        {
            get => cellViews;
            set => cellViews = value;
        }

        public Transform Content => content;

        public override void ResetCellViews(CellView[] cells)
        {
            cellViews = cells;
        }

        private void AddToGrid(Transform t)
        {
            t.SetParent(Content.transform);
        }

        public override void ClearCellViews()
        {
            if (Content == null)
            {
                return;
            }

            // The array still points to the destroyed cells until it is set again.
            Content.DestroyAllChildren();
        }
        
    }
}
