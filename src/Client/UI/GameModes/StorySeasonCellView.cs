/*
 * Season rows for cup lists. The shared base holds a title and an optional layout container. The
 * full row places cup views under its content and can animate its height between a closed size and
 * an opened size, while the locked row only raises an event when clicked. Toggle chooses the
 * direction from isOpened before flipping it, and each animation step forces the container layout
 * to rebuild.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BRIBEVEL.Kart.Client.UI.Common;
using UnityEngine;
using UnityEngine.UI;

namespace BRIBEVEL.Kart.Client.UI.GameModes
{
    public abstract class StorySeasonBaseCellView : CellView
    {
        [SerializeField] private Text seasonName;
        protected RectTransform container;

        public void SetContainer(RectTransform transformParent) { container = transformParent; }

        public void SetTitle(string title)
        {
            seasonName.text = title;
        }
    }

    public class StorySeasonCellView : StorySeasonBaseCellView
    {
        [SerializeField] private RectTransform cellRect;
        [SerializeField] private RectTransform content;
        [SerializeField] private RectTransform completed;
        [SerializeField] private int sizeClosed = 88;
        [SerializeField] private int sizeOpened = 336;
        private bool isOpened;
        private bool isToggleable;

        public void AddCupCell(Transform cell)
        {
            cell.SetParent(content, false);
        }

        public IEnumerable<CellView> GetCupViews()
        {
            // Collects every CellView below the content rect, which lets RankedViewController walk
            // all cup views of a row.
            return content.GetComponentsInChildren<CellView>().ToList();
        }

        public void SetCompletedVisible(bool visible)
        {
            completed.gameObject.SetActive(visible);
        }

        public void SetToggleable(bool toggleable)
        {
            isToggleable = toggleable;
            // Snaps the height to the closed size but leaves isOpened unchanged; SetOpened
            // likewise changes only the flag.
            cellRect.sizeDelta = new Vector2(cellRect.sizeDelta.x, sizeClosed);
        }

        public void SetOpened(bool opened)
        {
            isOpened = opened;
        }

        public void Toggle()
        {
            if (!isToggleable)
            {
                return;
            }
            HandleCellStatus();
            isOpened = !isOpened;
        }

        private void HandleCellStatus()
        {
            if (isOpened)
            {
                Close();
            }
            else
            {
                Open();
            }
        }

        private void Close()
        {
            // Stopping running coroutines first keeps an earlier animation from fighting the new
            // one.
            StopAllCoroutines();
            StartCoroutine(AnimateTransition(sizeClosed));
        }

        private void Open()
        {
            StopAllCoroutines();
            StartCoroutine(AnimateTransition(sizeOpened));
        }

        private IEnumerator AnimateTransition(int targetSize)
        {
            var currentSize = 0;
            do
            {
                yield return new WaitForEndOfFrame();
                // Moves 15 units per frame toward the target, clamped between the closed and
                // opened sizes. With the defaults of 88 and 336, opening takes 17 steps: the last
                // step goes from 328 to 343 and is clamped to 336. The loop ends when the height
                // equals the target.
                var valueToAdd = 15 * Math.Sign(targetSize - cellRect.sizeDelta.y);
                cellRect.sizeDelta = new Vector2(cellRect.sizeDelta.x, Mathf.Clamp(cellRect.sizeDelta.y + valueToAdd, sizeClosed, sizeOpened));
                currentSize = (int)cellRect.sizeDelta.y;
                if (container != null)
                {
                    LayoutRebuilder.ForceRebuildLayoutImmediate(container);
                }
            } while (targetSize != currentSize);
        }
    }

    public class StorySeasonLockedCellView : StorySeasonBaseCellView
    {
        public event Action OnLockedSeason;

        public void LockedSeasonClick()
        {
            OnLockedSeason?.Invoke();
        }
    }
}
