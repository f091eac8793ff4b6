/*
 * Controls a popup that lists the items of one task event with the points each is worth.
 * Construction wires the close event and sets the description text. Each present turns the event's
 * task items into cells and hands them to the cell controller, whose creator builds one info cell
 * per item.
 */
using System.Collections.Generic;
using BRIBEVEL.Kart.Client.Metagame;
using BRIBEVEL.Kart.Client.UI.Common;
using BRIBEVEL.Kart.Client.UI.Framework;
using BRIBEVEL.Kart.Client.UI.Tasks.Source.Tasks;
using UnityEngine;

namespace BRIBEVEL.Kart.Client.UI.Tasks.Source.TaskInfo
{
    public class TaskInfoPopupViewController : CloseableViewController<TaskInfoPopupView>, ICellCollectionDelegate
    {
        private readonly TaskEvent taskEvent;

        private readonly ViewFactory vFactory;

        private readonly CellCollectionController cellController;

        private readonly List<Cell> cells;

        private readonly TaskCache taskCache;
        
        public TaskInfoPopupViewController(
            GameObject viewPrefab,
            ViewFactory vFactory, TaskEvent taskEvent
        ) : base(viewPrefab)
        {
            this.vFactory = vFactory;
            this.taskEvent = taskEvent;
            this.cells = new List<Cell>();
            this.cellController = new CellCollectionController(-1, this, View.CellCollection);

            SetupView();
        }
        
        private void SetupView()
        {
            View.Close += Close;
            View.SetTaskDescription(taskEvent.Description + "\n");
        }

        public override void OnPresent()
        {
            foreach (var taskItem in taskEvent.TaskItems)
            {
                // Cells follow TaskItems order, which CreateCellView relies on because it reads
                // TaskItems by cell index rather than by ItemId.
                cells.Add(new Cell {ItemId = taskItem.Id});
            }

            HandleViews();
        }

        public override void OnDismiss()
        {
        }

        private void HandleViews()
        {
            cellController.Reset(cells.ToArray(), CreateCellView);
        }

        private CellView CreateCellView(CellContext cellContext)
        {
            var taskItem = this.taskEvent.TaskItems[cellContext.Index];
            // Points are shown with a suffix, so an item worth 15 points reads 15 pts.
            return vFactory.CreateTaskInfoCellView(View.CellCollectionContent, taskItem.Description, taskItem.Points + " pts");
        }
        
        /// <summary>
        /// Every cell may be selected, whatever the tag.
        /// </summary>
        public bool CanSelectCell(int tag) => true;

        public void OnCellsUpdated(int tag)
        {
        }
    }
}
