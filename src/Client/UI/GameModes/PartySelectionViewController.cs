/*
 * Lets the player choose up to maxKarts karts for a cup and hands the chosen ids to a callback.
 * kartIdSlots and partyKarts run in parallel, one entry per slot. Every change goes through
 * ChangeKartSelected, so a kart sits in at most one slot. On present the view is filled, the best
 * karts not on cooldown are auto-selected, and the choice is accepted at once when the candidates
 * fit the slots. Drops onto a slot and the auto-select button rewrite the slots, then redraw the
 * party cells and the grid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BRIBEVEL.Kart.Client.Metagame;
using BRIBEVEL.Kart.Client.UI.Common;
using BRIBEVEL.Kart.Client.UI.Framework;
using BRIBEVEL.Kart.Utils;
using UnityEngine;

namespace BRIBEVEL.Kart.Client.UI.GameModes
{
    public class PartySelectionViewController : RootViewController<PartySelectionView>
    {
        private readonly AssetsConfig assetsConfig;
        private readonly UpgradeConfig upgradeConfig;
        private readonly GameModesConfig gmConfig;
        private readonly KartCache kartCache;
        private readonly ViewFactory vFactory;

        /// <summary>
        /// Candidate kart ids. Grid cells carry their index into this list, which OnDropSignal
        /// relies on.
        /// </summary>
        private readonly List<string> kartIds;
        /// <summary>
        /// An empty string marks a free slot. The list always holds exactly maxKarts entries.
        /// </summary>
        private readonly List<string> kartIdSlots;
        private readonly Action<List<string>> onFinishSelection;
        private readonly int maxKarts;
        private readonly string cupId;

        private readonly CellCollectionController cellController;

        private readonly List<PartyKart> partyKarts;

        public PartySelectionViewController(GameObject viewPrefab, SceneWireframe wireframe, ViewFactory vFactory,
            AssetsConfig assetsConfig, UpgradeConfig upgradeConfig, GameModesConfig gmConfig, KartCache kartCache,
            List<string> kartIds, Action<List<string>> onFinishSelection, string cupId,
            int maxKarts) : base(viewPrefab, wireframe)
        {
            this.assetsConfig = assetsConfig;
            this.upgradeConfig = upgradeConfig;
            this.gmConfig = gmConfig;
            this.vFactory = vFactory;
            this.kartCache = kartCache;
            this.kartIds = kartIds;
            this.onFinishSelection = onFinishSelection;
            this.maxKarts = maxKarts;
            this.cupId = cupId;

            // Initialize kart slot ids
            kartIdSlots = new List<string>();
            partyKarts = new List<PartyKart>();
            for (var i = 0; i < maxKarts; i++)
            {
                kartIdSlots.Add(string.Empty);
            }

            for (var i = 0; i < maxKarts; i++)
            {
                partyKarts.Add(null);
            }

            cellController = new CellCollectionController(-1, null,
                View.CellCollection);
        }

        #region View Setup

        public override void OnPresent()
        {
            SetupView();
            DoAutoSelection();
            CheckAutoConfirm();
        }

        private void SetupView()
        {
            View.Setup(maxKarts, OnAutoSelect, OnAccept, OnDropSignal);

            // Set cup info
            var cup = gmConfig.CupConfig.CupById(cupId);
            // Only the cup's first track is shown, as track 1 of NumberOfTracks.
            var track = assetsConfig.Tracks.GetById(cup.TrackId(0));
            View.CupTrackInfoView.SetExitButtonEnabled(false);
            View.CupTrackInfoView.SetTrack(track.Name, track.Thumbnail);
            View.CupTrackInfoView.SetCup(Localization.Get(cupId), 1, cup.NumberOfTracks, cup.CCRecommended);
        }

        public override void OnDismiss()
        {
        }

        #endregion

        #region SCN Callbacks

        public override void OnApplicationFocus(bool focus)
        {
        }

        public override void OnApplicationPause(bool pause)
        {
        }

        #endregion

        private void OnAccept()
        {
            // Free slots are skipped, so the callback gets the chosen ids in slot order. With no
            // kart chosen, accept does nothing.
            var ids = kartIdSlots.Where(id => !string.IsNullOrWhiteSpace(id)).ToList();
            if (ids.Count <= 0)
            {
                return;
            }

            onFinishSelection?.Invoke(ids);
        }

        private void OnAutoSelect()
        {
            DoAutoSelection();
        }

        private void CheckAutoConfirm()
        {
            // For example, two candidates and three slots accept as soon as DoAutoSelection has
            // placed them, while four candidates leave the choice to the player. Karts on cooldown
            // are not auto-placed, so fewer ids can come through.
            if (kartIds.Count <= maxKarts)
            {
                OnAccept();
            }
        }

        private void ChangeKartSelected(int slotIndex, string kartId)
        {
            // Clears any slot already holding this kart, so moving a kart to a new slot empties
            // its old one.
            for (var i = 0; i < kartIdSlots.Count; i++)
            {
                if (kartIdSlots[i] != kartId)
                {
                    continue;
                }

                kartIdSlots[i] = string.Empty;
                partyKarts[i] = null;
            }

            // Overwrites whatever the target slot held; the kart it replaces simply becomes free.
            kartIdSlots[slotIndex] = kartId;
            var kart = kartCache.GetKart(kartId);
            partyKarts[slotIndex] = new PartyKart
            {
                Id = kartId,
                CC = upgradeConfig.CC(kart.Quality),
                Tier = kart.Quality.Tier,
                Icon = kart.AssetData.Icon
            };
        }

        private void UpdateKartAtPosition(int slotIndex, string kartId)
        {
            ChangeKartSelected(slotIndex, kartId);
            View.UpdateSelectedKarts(partyKarts);
            UpdateKartCells();
        }

        private void UpdateKartCells()
        {
            // The whole grid is rebuilt from every candidate each time. A kart already in a slot
            // is faded and gets no drag handler, so it cannot be dragged again.
            var cells = kartIds.Select(kartId => new Cell {ItemId = kartId}).ToList();

            cellController.Reset(cells.ToArray(), ctx =>
            {
                var id = ctx.ItemId;
                var kart = kartCache.GetKart(id);

                var cell = vFactory.CreateKartCellView(View.GridContent, kart);
                cell.Index = ctx.Index;
                var isUsed = kartIdSlots.Contains(id);
                cell.SetUsed(isUsed);
                if (!isUsed)
                {
                    cell.gameObject.AddComponent<InputDragHandler>();
                }

                // Cooldown is only shown on cells when the cup is ranked.
                if (gmConfig.CupConfig.CupById(cupId).Type == CupType.Ranked)
                {
                    cell.SetIsOnCooldown(kart.IsOnCooldown);
                }

                return cell;
            }, CellTransition.Scale);
        }

        private void OnDropSignal(DropContext ctx)
        {
            var kartCellComponent = ctx.DroppedObject.GetComponent<KartCellView>();
            // The dropped cell's Index was set in UpdateKartCells from the cell context, and it
            // maps back into kartIds.
            var kartId = kartIds[kartCellComponent.Index];

            // A kart on cooldown is refused with a popup before any slot changes.
            if (kartCache.GetKart(kartId).IsOnCooldown)
            {
                Wireframe.PresentPopup("Error", "Can't use this kart now.\n Wait until it's cooldown time is over.",
                    "OK", null);
                return;
            }

            UpdateKartAtPosition(ctx.SlotIndex, kartId);
        }

        private void DoAutoSelection()
        {
            var sortedKarts = kartCache.GetKarts(kartIds.ToArray()).ToList();
            // Karts not on cooldown sort first, then by CC from highest to lowest. For example,
            // CCs 100 and 180 plus a cooling 200 sort as 180, 100, 200.
            sortedKarts.Sort((lho, rho) =>
            {
                if (rho.IsOnCooldown && !lho.IsOnCooldown)
                {
                    return -1;
                }

                if (lho.IsOnCooldown && !rho.IsOnCooldown)
                {
                    return 1;
                }

                return upgradeConfig.CC(rho.Quality).CompareTo(upgradeConfig.CC(lho.Quality));
            });

            // Stops at the first cooling kart, which the sort places after all usable ones, so
            // only usable karts fill slots from 0 upward. Slots past the usable count keep what
            // they held before.
            for (var i = 0; i < sortedKarts.Count && i < maxKarts && !sortedKarts[i].IsOnCooldown; i++)
            {
                ChangeKartSelected(i, sortedKarts[i].Id);
            }

            View.UpdateSelectedKarts(partyKarts);
            UpdateKartCells();
        }
    }
}
