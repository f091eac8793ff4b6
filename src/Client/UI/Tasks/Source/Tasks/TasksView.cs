/*
 * Screen view that lists task events under an ongoing tab and a finished tab. Its buttons only
 * raise events, Close and TabSelectAction, for the controller. The controller calls
 * SetupCountLabel with the task counts and calls UpdateTabsState after it rebuilds the cells for a
 * tab.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using BRIBEVEL.Kart.Utils;
using BRIBEVEL.Kart.Client.UI.Common;
using BRIBEVEL.Kart.Client.UI.Framework;

namespace BRIBEVEL.Kart.Client.UI.Tasks.Source.Tasks
{
    public class TasksView : MonoBehaviour
    {
        public event Action Close;

        public event Action<TasksViewController.TasksTab> TabSelectAction;

        [Header("Tabs")]
        [SerializeField]
        private Text tabOngoingLabelActive;

        [SerializeField]
        private Text tabFinishedLabelActive;

        [SerializeField]
        private Text tabOngoingLabelInactive;

        [SerializeField]
        private Text tabFinishedLabelInactive;

        [SerializeField]
        private GameObject activeBorderOngoing;

        [SerializeField]
        private GameObject activeBorderFinished;

        [Header("Content")]
        [SerializeField] private ScrollableCellGrid cellCollectionView;
        [SerializeField] private GameObject content = default;
        public Transform CellCollectionContent => content.transform;
        public CellCollectionView CellCollection => cellCollectionView;

        public void SetupCountLabel(int finished, int ongoing)
        {
            // The active and inactive labels of a tab get the same text, so switching tabs changes
            // which label shows, not what it says; 3 ongoing tasks give 3 followed by the
            // localized ongoing_tasks text.
            tabOngoingLabelActive.text = tabOngoingLabelInactive.text =
                string.Format("{0} {1}", ongoing, Localization.Get("ongoing_tasks"));
            tabFinishedLabelActive.text = tabFinishedLabelInactive.text =
                string.Format("{0} {1}", finished, Localization.Get("finished_tasks"));
        }

        public void OnCloseButton()
        {
            Close?.Invoke();
        }
        
        public void OnTabSelect(int tab)
        {
            // The button's int is cast to TasksTab: 0 is Ongoing, 1 is Finished and 2 is None.
            TabSelectAction?.Invoke((TasksViewController.TasksTab) tab);
        }

        public void UpdateTabsState(TasksViewController.TasksTab currentTab)
        {
            // Each tab shows its active or its inactive label, never both; None leaves both
            // inactive labels showing and no border visible.
            tabOngoingLabelActive.gameObject.SetActive(currentTab == TasksViewController.TasksTab.Ongoing);
            tabFinishedLabelActive.gameObject.SetActive(currentTab == TasksViewController.TasksTab.Finished);
            tabOngoingLabelInactive.gameObject.SetActive(currentTab != TasksViewController.TasksTab.Ongoing);
            tabFinishedLabelInactive.gameObject.SetActive(currentTab != TasksViewController.TasksTab.Finished);

            activeBorderOngoing.gameObject.SetActive(currentTab == TasksViewController.TasksTab.Ongoing);
            activeBorderFinished.gameObject.SetActive(currentTab == TasksViewController.TasksTab.Finished);
        }
    }
}
