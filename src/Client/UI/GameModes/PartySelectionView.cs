/*
 * Party selection screen showing a grid of karts, the drop slots and the cells of the karts placed
 * in them. Setup stores the auto-select and accept callbacks, gives every slot the same drop
 * handler, and shows one slot background per allowed kart. UpdateSelectedKarts redraws the placed
 * cells from a list indexed by slot. The two button callbacks forward clicks to the stored
 * actions.
 */
using System;
using System.Collections.Generic;
using BRIBEVEL.Kart.Client.UI.Common;
using BRIBEVEL.Kart.Client.UI.MainMenu;
using UnityEngine;
using UnityEngine.UI;

namespace BRIBEVEL.Kart.Client.UI.GameModes
{
    public class PartySelectionView : MonoBehaviour
    {
        public event Action OnAutoSelectAction;
        public event Action OnAcceptAction;

        public CellCollectionView CellCollection => kartGrid;
        public Transform GridContent => kartGrid.Content;

        [SerializeField] private List<InputDropHandler> slots;
        [SerializeField] private List<KartPartyCell> selectedKartCells;
        [SerializeField] private List<GameObject> kartCellsBackground;
        [SerializeField] private ScrollableCellGrid kartGrid;
        public CupTrackInfoView CupTrackInfoView;

        /// <summary>
        /// Drops the accept handler when the view object is destroyed.
        /// </summary>
        private void OnDestroy()
        {
            OnAcceptAction = null;
        }

        /// <summary>
        /// The callbacks are assigned rather than added, so calling Setup again replaces the
        /// earlier ones.
        /// </summary>
        public void Setup(int partySlots, Action onAutoSelectAction, Action onAcceptAction,
            Action<DropContext> dropSignal)
        {
            OnAutoSelectAction = onAutoSelectAction;
            OnAcceptAction = onAcceptAction;

            foreach (var slot in slots)
            {
                slot.DropSignal = dropSignal;
            }

            SetupPartySlots(partySlots);
        }

        public void UpdateSelectedKarts(List<PartyKart> partyKarts)
        {
            // Walks the view's cells rather than the list, hiding any cell whose entry is missing
            // or null. For example, three cells with [A, null] show only A, in the first cell.
            for (var index = 0; index < selectedKartCells.Count; index++)
            {
                var kartPartyCell = selectedKartCells[index];
                if (index < partyKarts.Count && partyKarts[index] != null)
                {
                    var partyKart = partyKarts[index];
                    kartPartyCell.gameObject.SetActive(true);
                    // The second and third arguments are fixed values, and endurance is turned off
                    // for every party cell.
                    kartPartyCell.Setup(partyKart.Id, 1f, "100", $"{partyKart.CC}cc", partyKart.Tier,
                        partyKart.Icon);
                    kartPartyCell.SetEnduranceEnabled(false);
                }
                else
                {
                    kartPartyCell.gameObject.SetActive(false);
                }
            }
        }

        #region UI Callbacks

        public void OnAutoSelectButton()
        {
            OnAutoSelectAction?.Invoke();
        }

        public void OnAcceptButton()
        {
            OnAcceptAction?.Invoke();
        }

        #endregion

        private void SetupPartySlots(int n)
        {
            // Slot backgrounds from index n onward are hidden; an n at or above the count shows
            // all of them.
            for (var index = 0; index < kartCellsBackground.Count; index++)
            {
                var slotBackground = kartCellsBackground[index];
                slotBackground.gameObject.SetActive(index < n);
            }
        }
    }
}
