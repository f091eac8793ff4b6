/*
 * Exposes the kart selection scroll grid as a cell collection, along with its content transform,
 * so that other code can fill the grid with kart cells.
 */
using BRIBEVEL.Kart.Client.Metagame;
using BRIBEVEL.Kart.Client.UI.Common;
using UnityEngine;
using UnityEngine.UI;

namespace BRIBEVEL.Kart.Client.UI.MainMenu {
    public class KartSelectionView : MonoBehaviour {
        [SerializeField]
        private ScrollableCellGrid itemGrid;

        public CellCollectionView CellCollection => itemGrid;

        public Transform GridContent => itemGrid.Content;
    }
}
