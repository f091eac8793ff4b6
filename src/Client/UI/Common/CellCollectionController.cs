/*
 * Keeps the selection state of a collection of item cells and drives the matching
 * CellCollectionView. Each Cell's Index is rewritten to its array position whenever cells are set.
 * Reset rebuilds every cell view. SetupDynamic instead reuses a pool of views created on its first
 * call and shows only as many as there are cells. Clicks come back through OnCellClick, which asks
 * the delegate before selecting. Selection changes and resets notify the delegate with this
 * controller's Tag to identify the collection.
 */
using System;
using System.Linq;
using BRIBEVEL.Kart.Client.UI.Framework;
using BRIBEVEL.Kart.Client.UI.Inventory;

namespace BRIBEVEL.Kart.Client.UI.Common
{

    /// <summary>
    /// Plain record of one slot: its position, its selection flag and the item it shows.
    /// </summary>
    public class Cell
    {
        public int Index { get; set; }

        public bool Selected { get; set; }
        public string ItemId { get; set; }
    }


    public class CellCollectionController
    {
        private Cell[] cells;
        private ICellCollectionDelegate Delegate { get; }
        public readonly CellCollectionView view;
        private bool isSingleSelection;
        private int size;

        private int Tag { get; }

        public CellCollectionController(int tag, ICellCollectionDelegate cellDelegate,
            CellCollectionView view)
        {
            Tag = tag;
            Delegate = cellDelegate;
            this.view = view;
            cells = null;
        }

        private void SetCells(Cell[] newCells)
        {
            cells = newCells;
            // Indices are overwritten to match array order, so any Index a passed-in cell already
            // had is lost.
            for (var i = 0; i < cells.Length; i++)
            {
                cells[i].Index = i;
            }
        }

        /// <summary>
        /// Requires the view to be a ScrollableCellGrid. SetupDynamic calls this only while cells
        /// is still null, so the first maxSize fixes the pool size and any cells beyond it never
        /// get a view.
        /// </summary>
        private void StartDynamic(int amount, Func<int, CellView> createCellView)
        {
            size = amount;
            view.ClearCellViews();
            ((ScrollableCellGrid) view).CellViews = new CellView[size];
            for (var i = 0; i < size; i++)
            {
                ((ScrollableCellGrid) view).CellViews[i] = createCellView(i);
            }
        }

        public void SetupDynamic(int maxSize, Cell[] newCells, Func<int, CellView> createCellView)
        {
            if (cells == null)
            {
                StartDynamic(maxSize, createCellView);
            }
            SetCells(newCells);
            
            for (var i = 0; i < size; i++)
            {
                // Pool views past the cell count are hidden and not updated; e.g. a pool of 20
                // with 12 cells leaves views 12–19 inactive.
                var bActive = i < cells.Length;
                var cellView = ((ScrollableCellGrid) view).CellViews[i];
                
                // cell views must be activated for the scroll size calculations to work, even when they're not
                // visible inside the view
                cellView.gameObject.SetActive(bActive);

                if (bActive)
                {
                    cellView.UpdateByIndex(cells[i]);
                }
            }
        }

        //Reset replaces the cells and recreates all cellviews
        public void Reset(Cell[] newCells, Func<CellContext, CellView> createCellView,
            CellTransition cellTransitionType = CellTransition.Scale)
        {
            // Captured before SetCells replaces cells, so only the first Reset plays the requested
            // transition and later resets use None.
            var firstReset = cells == null;
            SetCells(newCells);
            view.ClearCellViews();
            view.ResetCellViews(newCells.Select((c, i) =>
                {
                    var ctx = new CellContext {Index = i, ItemId = newCells[i].ItemId};
                    var cell = createCellView(ctx);
                    cell.Index = ctx.Index;
                    
                    // first reset configures cell transitions
                    PerformAnimationToCell(cell, firstReset ? cellTransitionType : CellTransition.None);
                    return cell;
                })
                .ToArray());
            Delegate?.OnCellsUpdated(Tag);
        }

        /// <summary>
        /// Looks up each cell's view by index, so the view must hold one for every cell.
        /// </summary>
        public void PerformAnimation(CellTransition cellTransitionType = CellTransition.Scale)
        {
            for (var i = 0; i < cells.Length; i++)
            {
                PerformAnimationToCell(view.Cell(i), cellTransitionType);
            }
        }

        public void PerformAnimationToCell(CellView cell, CellTransition cellTransitionType)
        {
            switch (cellTransitionType)
            {
                case CellTransition.Scale:
                    cell.ScaleIn();
                    break;
                case CellTransition.Translate:
                    cell.TranslateX();
                    break;
                case CellTransition.FadeIn:
                    cell.FadeIn();
                    break;
                case CellTransition.None:
                    break;
                default:
                    // Unknown enum values throw instead of being skipped silently.
                    throw new ArgumentOutOfRangeException(nameof(cellTransitionType), cellTransitionType, null);
            }
        }

        public void SetSingleSelection(bool shouldBeSingleSelection)
        {
            isSingleSelection = shouldBeSingleSelection;
        }

        public void OnCellClick(CellView cellView)
        {
            var index = cellView.Index;

            // Deselecting is always allowed; the delegate is asked only when an unselected cell
            // would become selected.
            if (!cells[index].Selected && !Delegate.CanSelectCell(Tag))
            {
                return;
            }

            // Clearing first and then toggling means clicking the already selected cell leaves it
            // selected. The delegate is notified twice in that case, once by DeselectAll and once
            // by the toggle.
            if (isSingleSelection)
            {
                DeselectAll();
            }

            ToggleCellSelection(index);
        }

        private void ToggleCellSelection(int index)
        {
            SetCellSelection(index, !cells[index].Selected);
            Delegate?.OnCellsUpdated(Tag);
        }

        public void SelectAll()
        {
            ApplySelectionToAll(true);
        }

        public void DeselectAll()
        {
            ApplySelectionToAll(false);
        }

        public void ApplySelectionToAll(bool selection)
        {
            // Before any Reset or SetupDynamic there are no cells, so this returns without
            // notifying the delegate.
            if (cells == null)
            {
                return;
            }

            for (var i = 0; i < cells.Length; i++)
            {
                SetCellSelection(i, selection);
            }

            // One notification for the whole batch, not one per cell.
            Delegate?.OnCellsUpdated(Tag);
        }

        /// <summary>
        /// Updates the model and, when the view at that index is one of the two item cell types,
        /// its look; it does not notify the delegate, so callers must.
        /// </summary>
        public void SetCellSelection(int index, bool selected)
        {
            cells[index].Selected = selected;
            (view.Cell(index) as MetagameItemCellView)?.SetSelected(selected);
            (view.Cell(index) as ConsumableItemCellView)?.SetSelected(selected);
        }

        /// <summary>
        /// Filtered anew on every access.
        /// </summary>
        public Cell[] SelectedCells => cells.Where(c => c.Selected).ToArray();

        /// <summary>
        /// Returns the internal array itself, so changes a caller makes to it change this
        /// controller's state.
        /// </summary>
        public Cell[] AllCells() => cells;

        public Cell Cell(int index) => cells[index];
    }
}
