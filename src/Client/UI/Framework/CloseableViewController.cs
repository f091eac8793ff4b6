/*
 * Presents a popup-style view over whatever controller is currently on top, and closes it either
 * with a fade-out or immediately. PresentOver plays a show sound and queues a close sound on
 * CloseCallback. It also closes a same-typed closeable already presented on the top controller,
 * then attaches itself there and lifts its canvas above the parent's. Closing runs CloseCallback,
 * closes any same-typed closeable this one presents, auto-dismisses when it has a parent, and
 * finally runs AfterCloseCallback.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace BRIBEVEL.Kart.Client.UI.Framework {
    public abstract class CloseableViewController<T> : ViewController<T> where T : AnimatedViewUi {
        public System.Action CloseCallback { set; protected get; }
        
        public System.Action AfterCloseCallback { set; protected get; }
        
        public bool CloseOnBackPress { set; protected get; }
        
        protected CloseableViewController(GameObject viewPrefab)
            : base(viewPrefab) {
        }
        
        public void PresentOver(ViewController vc) {
            if (vc.TopMostViewController == this) return;
            
            AudioManager.Instance.PlayShowPopup();
            CloseCallback += () => AudioManager.Instance.PlayClosePopup();
            var closeable = vc.TopMostViewController.PresentedViewController as CloseableViewController<T>;
            closeable?.Close();
            ParentViewController = vc.TopMostViewController;
            vc.TopMostViewController.PresentViewController(this);
            var canvas = ParentViewController.Canvas;
            var myCanvas = View.GetComponentInChildren<Canvas>();

            // A nonzero sorting order is treated as deliberately configured and left alone; only
            // the default 0 is replaced, e.g. a parent canvas at 5 gives this canvas 7.
            if (myCanvas.sortingOrder != 0) return;

            myCanvas.sortingOrder = canvas.sortingOrder + 2;
        }
        
        void CloseViewController(bool destroy) {
            CloseCallback?.Invoke();
            var closeable = PresentedViewController as CloseableViewController<T>;
            closeable?.Close();
            // Children are closed before this controller is dismissed, so a nested popup is torn
            // down while its parent still exists.
            if (this.ParentViewController != null) AutoDismiss(destroy);
            AfterCloseCallback?.Invoke();
        }
        
        public void Close() {
            Close(true, true);
        }

        /// <summary>
        /// With animation, the close steps run only from the fade-out completion callback, so the
        /// callbacks fire after the fade finishes.
        /// </summary>
        public void Close(bool destroy, bool animated) {
            if (animated) {
                View.FadeOut(() => CloseViewController(destroy));
            } else {
                CloseViewController(destroy);
            }
        }
    }
}
