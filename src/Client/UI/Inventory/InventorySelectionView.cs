/*
 * Holds four callbacks set by Setup, and each public select method invokes its matching callback.
 * A call made before Setup, or with a null callback, does nothing because of the null-conditional
 * invoke.
 */
using System;
using I2.Loc;
using TMPro;
using UnityEngine;

namespace BRIBEVEL.Kart.Client.UI.Inventory
{
    public class InventorySelectionView : MonoBehaviour
    {
        private Action levelAction;
        private Action rankAction;
        private Action consumableAction;
        private Action stashAction;

        public void Setup(Action levelAction, Action rankAction, Action consumableAction, Action stashAction)
        {
            // Setup replaces earlier callbacks rather than adding to them.
            this.levelAction = levelAction;
            this.rankAction = rankAction;
            this.consumableAction = consumableAction;
            this.stashAction = stashAction;
        }

        public void OnLevelSelect()
        {
            levelAction?.Invoke();
        }

        public void OnRankSelect()
        {
            rankAction?.Invoke();
        }

        public void OnConsumableSelect()
        {
            consumableAction?.Invoke();
        }

        public void OnStashSelect()
        {
            stashAction?.Invoke();
        }
    }
}
