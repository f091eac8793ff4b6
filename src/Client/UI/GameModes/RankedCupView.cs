/*
 * Draws the ranked cup screen: the party kart cells, the win streak and the multiplier. It also
 * turns button presses and kart-cell clicks into events that a controller subscribes to. Setup
 * shows one background slot per party kart, and SetupPartyCells then fills or hides the cells on
 * top of them. OnKartCell raises the selection event and switches the track panel between a start
 * button and a fix button. OnDestroy drops every subscriber.
 */
using System;
using System.Collections.Generic;
using BRIBEVEL.Kart.Client.UI.MainMenu;
using BRIBEVEL.Kart.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace BRIBEVEL.Kart.Client.UI.GameModes
{
    public class RankedCupView : MonoBehaviour
    {
        public event Action ExitButtonAction;
        public event Action RaceButtonAction;
        public event Action FixButtonAction;
        public event Action ShowItemsAction;
        public event Action<string> KartCellSelectAction;

        [SerializeField] private List<KartPartyCell> kartCells;
        [SerializeField] private List<GameObject> kartCellsBackground;
        [SerializeField] private Text multiplierText;
        [SerializeField] private Text winStreakText;

        public CupTrackInfoView CupTrackInfoView;
        public KartInformationView KartInfoView;

        /// <summary>
        /// Only the first partySlots backgrounds stay visible. The kart cells themselves are
        /// handled by SetupPartyCells.
        /// </summary>
        public void Setup(int partySlots)
        {
            KartInfoView.Setup(false);
            SetupPartySlots(partySlots);
        }

        public void SetProgress(int progressStreak, float progressMultiplier)
        {
            multiplierText.text = $"{progressMultiplier}x";
            winStreakText.text = $"{progressStreak}";
        }

        /// <summary>
        /// Cell i shows party kart i. Cells past the end of partyKarts are deactivated, and this
        /// method never reactivates a cell.
        /// </summary>
        public void SetupPartyCells(List<PartyKart> partyKarts)
        {
            for (int i = 0; i < kartCells.Count; ++i)
            {
                KartPartyCell cell = kartCells[i];

                if (i < partyKarts.Count)
                {
                    PartyKart partyKart = partyKarts[i];
                    if (partyKart.IsAlive)
                    {
                        // The fill takes the percentage scaled to 0–1, so 75 gives a fill of 0.75
                        // and the label "75".
                        cell.Setup(partyKart.Id, partyKart.EndurancePercentage / 100f, $"{partyKart.EndurancePercentage}", $"{partyKart.CurrentCC}cc", partyKart.Tier, partyKart.Icon);
                        cell.SetAlive();
                    }
                    else
                    {
                        // A dead kart gets an empty bar and "X" in place of its endurance number.
                        cell.Setup(partyKart.Id, 0, $"X", $"{partyKart.CurrentCC}cc", partyKart.Tier, partyKart.Icon);
                        cell.SetDead();
                    }

                    cell.SetOnCooldown(!partyKart.IsAlive);
                    // Removing the handler before adding it keeps repeated calls from stacking it,
                    // so each click raises KartCellSelectAction once.
                    cell.OnClickAction -= OnKartCell;
                    cell.OnClickAction += OnKartCell;
                }
                else
                {
                    cell.gameObject.SetActive(false);
                }
            }
        }

        public void OnKartCell(string id, bool isDecommissioned)
        {
            KartCellSelectAction?.Invoke(id);

            // A decommissioned kart can only be fixed and a working one can only be raced, so
            // exactly one of the two buttons is enabled.
            CupTrackInfoView.SetStartButtonEnabled(!isDecommissioned);
            CupTrackInfoView.SetFixButtonEnabled(isDecommissioned);
        }

        public void OnFixButton()
        {
            FixButtonAction?.Invoke();
        }

        public void OnRaceButton()
        {
            RaceButtonAction?.Invoke();
        }

        public void OnExitButton()
        {
            ExitButtonAction?.Invoke();
        }

        public void OnItemsButton()
        {
            ShowItemsAction?.Invoke();
        }

        /// <summary>
        /// Clearing the events releases the controller's handlers once the view object is gone.
        /// </summary>
        private void OnDestroy()
        {
            RaceButtonAction = null;
            FixButtonAction = null;
            ExitButtonAction = null;
            ShowItemsAction = null;
            KartCellSelectAction = null;
        }

        private void SetupPartySlots(int n)
        {
            for (int i = 0; i < kartCellsBackground.Count; ++i)
            {
                // For example, n = 3 with five backgrounds leaves indices 0–2 active and hides
                // indices 3 and 4.
                kartCellsBackground[i].gameObject.SetActive(i < n);
            }
        }
    }
}
