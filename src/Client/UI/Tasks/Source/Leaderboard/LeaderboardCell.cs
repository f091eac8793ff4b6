/*
 * Fills one leaderboard row: Setup writes the player name into its label and the same position
 * string into both position labels, the plain one and the fit one.
 */
using BRIBEVEL.Kart.Client.UI.Common;
using UnityEngine;
using UnityEngine.UI;
namespace BRIBEVEL.Kart.Client.UI.Tasks.Source.Leaderboard
{
    public class LeaderboardCell : CellView
    {
        [SerializeField] private Text nameLabel = default;
        [SerializeField] private Text positionLabel = default;
        [SerializeField] private Text positionLabelFit = default;

        public void Setup(string playerName, string position)
        {
            nameLabel.text = playerName;
            positionLabel.text = positionLabelFit.text = position;
        }
    }
    
    
}
