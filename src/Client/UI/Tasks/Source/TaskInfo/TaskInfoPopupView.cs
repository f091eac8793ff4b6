/*
 * Popup view that shows a task's points description above a scrollable grid of cells. Its close
 * button only raises Close, and the controller places cells under CellCollectionContent and drives
 * them through CellCollection.
 */
using UnityEngine;
using System;
using BRIBEVEL.Kart.Client.UI.Common;
using BRIBEVEL.Kart.Client.UI.Framework;
using UnityEngine.UI;

namespace BRIBEVEL.Kart.Client.UI.Tasks.Source.TaskInfo
{
    public class TaskInfoPopupView : AnimatedViewUi
    {
        public event Action Close;
        
        [Header("Content")]
        [SerializeField] private ScrollableCellGrid cellCollectionView = default;
        [SerializeField] private Text taskPointsDescription = default;
        [SerializeField] private GameObject content = default;
        public Transform CellCollectionContent => content.transform;
        public CellCollectionView CellCollection => cellCollectionView;
        
        public void SetTaskDescription(string description)
        {
            taskPointsDescription.text = description;
        }
        
        public void OnCloseButton()
        {
            Close?.Invoke();
        }
    }
}
