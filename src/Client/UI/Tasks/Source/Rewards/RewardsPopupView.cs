/*
 * Popup view with a milestone tab and a rank tab above a scrollable grid of cells. Its button
 * handlers only raise events: the close button raises Close and a tab button raises
 * TabSelectAction with its tab. The controller rebuilds the cells and then calls UpdateTabsState
 * to restyle the tabs.
 */
using System;
using UnityEngine;
using BRIBEVEL.Kart.Client.UI.Common;
using BRIBEVEL.Kart.Client.UI.Framework;
using UnityEngine.UI;

namespace BRIBEVEL.Kart.Client.UI.Tasks.Source.Rewards
{
    public class RewardsPopupView : AnimatedViewUi
    {
        public event Action Close;
        
        public event Action<RewardsPopupViewController.RewardsTab> TabSelectAction;

        [Header("Tabs")]
        [SerializeField] private Text tabMilestoneLabelActive = default;
        [SerializeField] private Text tabRankLabelActive = default;
        [SerializeField] private Text tabMilestoneLabelInactive = default;
        [SerializeField] private Text tabRankLabelInactive = default;
        [SerializeField] private GameObject activeBorderMilestone = default;
        [SerializeField] private GameObject activeBorderRank = default;

        [Header("Content")]
        [SerializeField] private ScrollableCellGrid cellCollectionView = default;
        [SerializeField] private GameObject content = default;
        /// <summary>
        /// Parent transform that created cells are placed under, while CellCollection is the grid
        /// that the controller drives.
        /// </summary>
        public Transform CellCollectionContent => content.transform;
        public CellCollectionView CellCollection => cellCollectionView;

        public void OnCloseButton()
        {
            Close?.Invoke();
        }
        public void OnTabSelect(int tab)
        {
            // The int from the button is cast straight to RewardsTab: 0 is Milestone, 1 is Rank
            // and 2 is None.
            TabSelectAction?.Invoke((RewardsPopupViewController.RewardsTab) tab);
        }

        public void UpdateTabsState(RewardsPopupViewController.RewardsTab currentTab)
        {
            // Each tab shows either its active or its inactive label, never both; with None, both
            // inactive labels show and neither border does.
            tabMilestoneLabelActive.gameObject.SetActive(currentTab == RewardsPopupViewController.RewardsTab.Milestone);
            tabRankLabelActive.gameObject.SetActive(currentTab == RewardsPopupViewController.RewardsTab.Rank);
            tabMilestoneLabelInactive.gameObject.SetActive(currentTab != RewardsPopupViewController.RewardsTab.Milestone);
            tabRankLabelInactive.gameObject.SetActive(currentTab != RewardsPopupViewController.RewardsTab.Rank);

            activeBorderMilestone.gameObject.SetActive(currentTab == RewardsPopupViewController.RewardsTab.Milestone);
            activeBorderRank.gameObject.SetActive(currentTab == RewardsPopupViewController.RewardsTab.Rank);
        }
    }
}
