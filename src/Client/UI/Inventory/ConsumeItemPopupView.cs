/*
 * Popup view for choosing a consumable. It shows a localized title, an empty-state text and a
 * scrollable item grid, and it forwards its close and consume buttons to actions handed in by
 * Setup. The grid is exposed both as a cell collection and as a content transform, so a controller
 * can fill it.
 */
using System;
using BRIBEVEL.Kart.Client.UI.Common;
using BRIBEVEL.Kart.Client.UI.Framework;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace BRIBEVEL.Kart.Client.UI.Inventory
{
    public class ConsumeItemPopupView : AnimatedViewUi
    {
        #region Serialized Fields

        [Header("Static Text")]
        [SerializeField] private Text titleLabel;
        [SerializeField] private Text emptyText;

        [Header("Others")]
        [SerializeField] private ScrollableCellGrid itemGrid;

        #endregion

        #region Ui Cycle Methods

        /// <summary>
        ///     Setups the current view with it's information
        /// </summary>
        /// <param name="closeAction">The action to be performed when the view closes</param>
        /// <param name="consumeAction">The action to be performed when the view's consume button is clicked</param>
        public void Setup(Action closeAction, Action consumeAction)
        {
            // Each call replaces the previous actions rather than adding to them.
            onClose = closeAction;
            onConsume = consumeAction;
            titleLabel.text = Utils.Localization.Get("select_item_from_list");
        }

        #endregion

        public CellCollectionView CellCollection => itemGrid;

        public Transform GridContent => itemGrid.Content;

        #region Button Handling

        public void SetEmptyTextVisible(bool visible)
        {
            emptyText.gameObject.SetActive(visible);
        }

        #endregion

        #region UI Events

        public void OnClose()
        {
            // Until Setup has run, both actions are null and the buttons do nothing.
            onClose?.Invoke();
        }

        public void OnConsume()
        {
            onConsume?.Invoke();
        }

        #endregion

        #region Private Members

        private Action onClose;
        private Action onConsume;

        #endregion
    }
}
