/*
 * Fills one task info row: the description goes to the info label and the same points string to
 * both points labels, plain and fit.
 */
using BRIBEVEL.Kart.Client.UI.Common;
using UnityEngine;
using UnityEngine.UI;

namespace BRIBEVEL.Kart.Client.UI.Tasks.Source.TaskInfo
{
    public class TaskInfoCellView : CellView
    {
        [SerializeField] private Text infoLabel = default;
        [SerializeField] private Text pointsLabel = default;
        [SerializeField] private Text pointsLabelFit = default;

        public void Setup(string info, string points)
        {
            infoLabel.text = info;
            pointsLabel.text = pointsLabelFit.text = points;
        }
    }
}
