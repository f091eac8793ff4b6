using System;
using DG.Tweening;
using BRIBEVEL.Kart.Client.UI.Framework;
using BRIBEVEL.Kart.Utils;
using UnityEngine;

namespace BRIBEVEL.Kart.Client.UI.Common
{
    public class CellView : MonoBehaviour
    {
        public int Index { get; set; }
        private InputListener inputListener;
        private Action<CellView> clickCallback;
        /// <summary>
        /// Subclasses set this to swallow clicks, including the click sound.
        /// </summary>
        protected bool ShouldBlockClick = false;

        public event Action<Cell> UpdatedByIndex;

        public void UpdateByIndex(Cell cell)
        {
            UpdatedByIndex?.Invoke(cell);
        }

        private void OnDestroy()
        {
            // Dropping the handlers releases whatever the subscribers reference.
            UpdatedByIndex = null;
        }

        /// <summary>
        /// Each call adds another InputListener, so calling twice makes one click fire OnClick
        /// twice.
        /// </summary>
        public void SetupInput(int index, Action<CellView> clickCallback)
        {
            Index = index;
            this.clickCallback = clickCallback;
            inputListener = gameObject.AddComponent<InputListener>();
            inputListener.ClickCallback += OnClick;
        }

        private void OnClick()
        {
            if (ShouldBlockClick)
            {
                return;
            }
            clickCallback?.Invoke(this);
            AudioManager.Instance.PlayButtonClick();
        }

        /// <summary>
        /// Scales in a cell view.
        /// </summary>
        /// <param name="duration">Amount of time it takes for the animation to play</param>
        /// <param name="delayFactor">Factor in seconds multiplied by the item's index, to animate one by one</param>
        /// <param name="scaleFactor">Scale at which to start the animation</param>
        public void ScaleIn(float duration = 0.3f, float delayFactor = 0.04f, float scaleFactor = 0.9f)
        {
            // For example, index 5 with factor 0.04 starts 0.2 s late.
            float delay = Index * delayFactor;
            // The start scale is applied immediately, so a delayed cell sits at scaleFactor until
            // its tween begins.
            transform.localScale = new Vector3(scaleFactor, scaleFactor, scaleFactor);
            transform
                .DOScale(1, duration)
                .SetDelay(delay)
                .SetEase(Ease.OutBack);
            // FadeIn uses its own default delay factor, not the delayFactor passed here.
            FadeIn();
        }

        /// <summary>
        /// Translates a cell view right to left
        /// </summary>
        /// <param name="duration">Amount of time it takes for the animation to play</param>
        /// <param name="delayFactor">Factor in seconds multiplied by the item's index, to animate one by one</param>
        /// <param name="translation">Distance in pixels from wicht to start the translation</param>
        public void TranslateX(float duration = 0.3f, float delayFactor = 0.04f, int translation = 100)
        {
            float delay = Index * delayFactor;
            var cellTransform = transform;
            // The start x is captured before the offset so the tween returns exactly to it.
            var cellTransformX = cellTransform.position.x;
            cellTransform.position = new Vector3(cellTransformX - translation, cellTransform.position.y, cellTransform.position.z);
            transform
                .DOMoveX(cellTransformX, duration)
                .SetDelay(delay)
                .SetEase(Ease.OutBack);
            FadeIn();
        }


        /// <summary>
        /// Fades in a cell view.
        /// </summary>
        /// <param name="initialAlpha">Minimun alpha to fade in from</param>
        /// <param name="duration">Amount of time it takes for the animation to play</param>
        /// <param name="delayFactor">Factor in seconds multiplied by the item's index, to animate one by one</param>
        public void FadeIn(float initialAlpha = .6f, float duration = .3f, float delayFactor = 0.04f)
        {
            var canvasGroup = GetComponent<CanvasGroup>();
            var delay = Index * delayFactor;

            // Without a CanvasGroup the cell keeps its alpha and only scales or moves.
            if (canvasGroup == null)
            {
                return;
            }
            canvasGroup.alpha = initialAlpha;
            canvasGroup
                .DOFade(1, duration)
                .SetDelay(delay)
                .SetEase(Ease.OutBack);
        }

        /// <summary>
        /// The title comes from the ItemId key and the body from ItemId + "_tip". The click replays
        /// ScaleIn with the index delay, so cell 10 waits 0.4 s.
        /// </summary>
        public static void EnableTooltip(CellView cellView, CellContext ctx, CellCollectionController cellController,
            ITooltipPresenter wireframe)
        {
            cellView.SetupInput(ctx.Index, cv =>
            {
                cellController.PerformAnimationToCell(cv, CellTransition.Scale);
                wireframe.PresentTooltip(Utils.Localization.Get(ctx.ItemId), "Resource",
                    Utils.Localization.Get(ctx.ItemId + "_tip"));
                wireframe.TooltipVc.Attach(cv.GetComponent<RectTransform>());
                    
            });
        }
    }
}
