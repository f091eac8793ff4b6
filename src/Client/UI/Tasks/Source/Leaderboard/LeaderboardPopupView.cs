/*
 * Leaderboard popup view: it exposes the grid and the transform that cells are created under,
 * shows the localized task name and the player's own row, and raises Close from the close button.
 */
using System;
using BRIBEVEL.Kart.Client.UI.Common;
using BRIBEVEL.Kart.Client.UI.Framework;
using BRIBEVEL.Kart.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace BRIBEVEL.Kart.Client.UI.Tasks.Source.Leaderboard
{
    public class LeaderboardPopupView : AnimatedViewUi
    {
        [Header("Content")]
        [SerializeField] private ScrollableCellGrid cellCollectionView;
        [SerializeField] private Text taskNameText;
        [SerializeField] private GameObject content;
        [SerializeField] private LeaderboardCell playerHighlightCell;
        public Transform CellCollectionContent => content.transform;
        public CellCollectionView CellCollection => cellCollectionView;

        public event Action Close;

        public void SetTaskName(string taskName)
        {
            // The name is localized, upper-cased and followed by a newline.
            taskNameText.text = Localization.Get(taskName).ToUpper() + "\n";
        }

        public void SetPlayerRankingInfo(int position, string playerName)
        {
	        // A position of zero or below shows a dash, for a player without a rank.
	        var positionStr = position > 0 ? position.ToString() : "-";
            playerHighlightCell.Setup(playerName, positionStr);
        }

        public void OnCloseButton()
        {
            Close?.Invoke();
        }
    }
}
