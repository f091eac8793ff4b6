/*
 * Cell for one reward stash entry. It shows an upper-cased title and description and one
 * instantiated item view per reward entry. Its claim button passes this cell to the handler set by
 * SetupActions.
 */
using System;
using BRIBEVEL.Kart.Client.Metagame;
using BRIBEVEL.Kart.Client.UI.Common;
using UnityEngine;
using UnityEngine.UI;

namespace BRIBEVEL.Kart.Client.UI.Inventory {
    public class RewardStashCell : CellView {
        [Header("Header"), SerializeField] private Text titleLabel;
        [SerializeField] private Text descriptionLabel;

        [Header("Shared"), SerializeField] private GameObject claimBtn;
        [SerializeField] private GameObject itemsPanel;
        [SerializeField] private GameObject itemPrefab;
        event Action<CellView> OnClaimAction;

        public void Setup(string title, string description, AssetsConfig config, ItemAmountMap rewards) {
            // ToUpper follows the current culture's casing rules.
            titleLabel.text = title.ToUpper();
            descriptionLabel.text = description.ToUpper();

            SetupRewards(config, rewards);

            claimBtn.SetActive(true);
        }

        public void SetupActions(Action<CellView> claimAction) {
            // Assignment replaces any earlier handler instead of adding another.
            OnClaimAction = claimAction;
        }

        private void SetupRewards(AssetsConfig assetsConfig, ItemAmountMap rewards) {
            // Each reward id gets its own item view under itemsPanel, with the sprite and colour
            // that the assets config gives for that id.
            foreach (System.Collections.Generic.KeyValuePair<string, int> pair in rewards) {
                GameObject obj = Instantiate(itemPrefab, itemsPanel.transform, false);
                obj.GetComponent<MetagameItemCellView>()
                    .SetupWithValue(assetsConfig.MetagameItems.GetItemSprite(pair.Key),
                        pair.Value, assetsConfig.MetagameItems.GetViewColor(pair.Key));
            }
        }

        public void OnClaim() {
            OnClaimAction?.Invoke(this);
        }
    }
}
