/*
 * Holds the state of one kart in the player's cup party and draws the party on screen. PartyKart
 * derives an endurance percentage and an effective cc from raw endurance. CurrentCupView turns a
 * list of party karts into kart cells, shows as many slot backgrounds as the party allows, and
 * relays button and cell clicks out through its events. Selecting a cell also swaps the start
 * button for the fix button when the kart is decommissioned.
 */
using System;
using System.Collections.Generic;
using BRIBEVEL.Kart.Client.UI.MainMenu;
using BRIBEVEL.Kart.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace BRIBEVEL.Kart.Client.UI.GameModes
{
    public class PartyKart
    {
        public string Id;
        public GameObject KartView;
        public float Endurance;
        public float MaxEndurance;
        public int CC;
        public int Tier;
        public Sprite Icon;

        /// <summary>
        /// Rounded up to a whole percent: Endurance 45 of MaxEndurance 60 gives 4500 / 60 = 75.
        /// </summary>
        public int EndurancePercentage => Mathf.CeilToInt(Endurance * 100 / MaxEndurance);
        public bool IsAlive => Endurance > 0;

        /// <summary>
        /// Loses at most half the base cc, in proportion to missing endurance. CC 200 at 30 percent
        /// gives 200 - 100 * 0.7 = 130, and at 0 percent gives 100.
        /// </summary>
        public int CurrentCC
        {
            get
            {
                float maxCC = this.CC;
                float maxPermittedCCLost = this.CC * 0.5f;
                float discount = (1f - (EndurancePercentage / 100f));
                float ccLost = maxPermittedCCLost * discount;

                return Mathf.CeilToInt(maxCC - ccLost);
            }
        }
    }

    public class CurrentCupView : MonoBehaviour
    {
        [SerializeField]
        private List<KartPartyCell> kartCells;
        
        [SerializeField]
        private List<GameObject> kartCellsBackground;

        public CupTrackInfoView CupTrackInfoView;

        public KartInformationView KartInfoView;

        public event System.Action ExitButtonAction;
        public event System.Action RaceButtonAction;
        public event System.Action FixButtonAction;
        public event System.Action ShowItemsAction;
        public event System.Action<string> KartCellSelectAction;

        public void Setup(int partySlots)
        {
            KartInfoView.Setup(false);

            SetupPartySlots(partySlots);
        }

        /// <summary>
        /// Fills cells in order from the party list and hides cells past the list's end. A kart
        /// with no endurance shows X and an empty bar.
        /// </summary>
        public void SetupPartyCells(List<PartyKart> partyKarts)
        {
            for (var i = 0; i < kartCells.Count; ++i)
            {
                var kartCell = kartCells[i];

                if (i < partyKarts.Count)
                {
                    var partyKart = partyKarts[i];

                    if (partyKart.IsAlive)
                    {
                        kartCell.Setup(partyKart.Id, partyKart.EndurancePercentage / 100f, $"{partyKart.EndurancePercentage}", $"{partyKart.CurrentCC}cc", partyKart.Tier, partyKart.Icon);
                        kartCell.SetAlive();
                    }
                    else
                    {
                        kartCell.Setup(partyKart.Id, 0, "X", $"{partyKart.CurrentCC}cc", partyKart.Tier, partyKart.Icon);
                        kartCell.SetDead();
                    }

                    // Removing before adding keeps one subscription per cell when this method is
                    // called again.
                    kartCell.OnClickAction -= OnKartCell;
                    kartCell.OnClickAction += OnKartCell;
                }
                else
                {
                    kartCell.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// A decommissioned kart can be fixed but not raced, so one of the two buttons is shown and
        /// the other hidden.
        /// </summary>
        public void OnKartCell(string id, bool isDecommissioned)
        {
            KartCellSelectAction?.Invoke(id);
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

        void OnDestroy()
        {
            RaceButtonAction = null;
            FixButtonAction = null;
            ExitButtonAction = null;
            ShowItemsAction = null;
            KartCellSelectAction = null;
        }

        /// <summary>
        /// With n of 3 and five backgrounds, the first three are shown and the last two hidden.
        /// </summary>
        private void SetupPartySlots(int n)
        {
            for (var i = 0; i < kartCellsBackground.Count; i++)
            {
                kartCellsBackground[i].gameObject.SetActive(i < n);
            }
        }
    }
}
