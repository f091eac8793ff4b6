/*
 * A series tile with normal, current and locked looks, made by toggling child objects. The chosen
 * state sets a locked flag, which a click reports along with the id to the handlers added in
 * Setup; OnDestroy clears those handlers.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace BRIBEVEL.Kart.Client.UI.GameModes
{
    public class StorySeriesCellView : MonoBehaviour
    {
        [SerializeField] private RectTransform baseNormal;
        [SerializeField] private RectTransform baseCurrent;
        [SerializeField] private RectTransform lockIcon;

        [SerializeField] private Text labelNormal;
        [SerializeField] private Text labelCurrent;

        public event Action<string, bool> OnCellClickAction; // id, locked
        private string id;

        private bool locked;

        private void OnDestroy()
        {
            OnCellClickAction = null;
        }

        public void Setup(string id, string txt, Action<string, bool> click)
        {
            this.id = id;
            // Each Setup call adds one more handler rather than replacing the earlier ones.
            OnCellClickAction += click;
            labelNormal.text = txt;
            labelCurrent.text = txt;
        }

        public void OnCellClick()
        {
            OnCellClickAction?.Invoke(id, locked);
        }

        public void SetupNormal()
        {
            locked = false;
            baseNormal.gameObject.SetActive(true);
            baseCurrent.gameObject.SetActive(false);
            lockIcon.gameObject.SetActive(false);
            labelNormal.gameObject.SetActive(true);
        }

        public void SetupCurrent()
        {
            locked = false;

            // The current look swaps to baseCurrent and hides the lock, and leaves the visibility
            // of labelNormal unchanged.
            baseNormal.gameObject.SetActive(false);
            baseCurrent.gameObject.SetActive(true);
            lockIcon.gameObject.SetActive(false);
        }

        public void SetupLocked()
        {
            locked = true;
            baseNormal.gameObject.SetActive(true);
            baseCurrent.gameObject.SetActive(false);
            lockIcon.gameObject.SetActive(true);
            labelNormal.gameObject.SetActive(false);
        }
    }
}
