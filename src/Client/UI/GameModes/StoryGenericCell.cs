/*
 * A clickable list entry with a label and a lock icon that reports its id to the handlers added in
 * Setup; OnDestroy drops all handlers.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace BRIBEVEL.Kart.Client.UI.GameModes
{
    public class StoryGenericCell : MonoBehaviour
    {
        private string id;
        [SerializeField] private Text messageLabel;
        [SerializeField] private RectTransform lockIcon;
        public event Action<string> OnCellClickAction;

        private void OnDestroy()
        {
            OnCellClickAction = null;
        }

        public void Setup(string newId, string txt, Action<string> click)
        {
            id = newId;

            messageLabel.text = txt;

            OnCellClickAction += click;

            // Setup always leaves the cell unlocked, so call SetLock afterward to lock it.
            SetLock(false);
        }

        public void SetLock(bool locked)
        {
            lockIcon.gameObject.SetActive(locked);
        }

        public void OnCellClick()
        {
            OnCellClickAction?.Invoke(id);
        }
    }
}
