/*
 * Base for UI controllers that form a chain: each controller presents at most one child, places
 * the child's GameObject under its own and passes dismissal down the chain. The generic subclass
 * creates its view from a prefab at construction and exposes that view's component of type T.
 */
using UnityEngine;

namespace BRIBEVEL.Kart.Client.UI.Framework
{
    public abstract class ViewController<T> : ViewController where T : MonoBehaviour
    {
        public T View { get; }

        /// <summary>
        /// Instantiates the prefab at once, so each controller owns a live view from construction;
        /// View is null if the prefab has no T component.
        /// </summary>
        protected ViewController(GameObject viewPrefab)
        {
            GameObject viewGo = Object.Instantiate(viewPrefab);
            View = viewGo.GetComponent<T>();
        }

        /// <summary>
        /// Unity's overloaded comparison makes a destroyed view compare as null, so this returns
        /// null after destruction, and DestroyView then does nothing.
        /// </summary>
        protected override GameObject GameObject => View != null ? View.gameObject : null;
    }

    public abstract class ViewController
    {
        protected ViewController ParentViewController;
        protected internal ViewController PresentedViewController;

        protected abstract GameObject GameObject { get; }

        public abstract void OnPresent();
        public abstract void OnDismiss();

        public Canvas Canvas => GameObject.GetComponentInChildren<Canvas>();
        
        /// <summary>
        /// Does nothing if a child is already presented, whether it is the same one or another, so
        /// callers have to dismiss the current child first. OnPresent runs after the child is
        /// reparented, and before its RectTransform is stretched to fill the parent.
        /// </summary>
        public void PresentViewController(ViewController viewController)
        {
            if (PresentedViewController == viewController)
                return;
            if (PresentedViewController != null)
                return;

            PresentedViewController = viewController;
            viewController.GameObject.SetActive(true);
            viewController.GameObject.transform.SetParent(GameObject.transform, false);
            viewController.ParentViewController = this;
            viewController.OnPresent();
            
            // Force rect position to zero
            RectTransform rectT = viewController.GameObject.GetComponent<RectTransform>();
            if (rectT != null)
            {
                rectT.anchorMin = new Vector2(0.0f, 0.0f);
                rectT.anchorMax = new Vector2(1.0f, 1.0f);
                rectT.pivot = new Vector2(0.5f, 0.5f);
                rectT.localPosition = Vector3.zero;
                rectT.sizeDelta = Vector2.zero;
            }
        }

        /// <summary>
        /// Dismisses the child's own children first, so OnDismiss runs from the deepest controller
        /// upward. The parent's slot is cleared only when the dismissed controller is its direct
        /// child.
        /// </summary>
        public void DismissViewController(ViewController viewController)
        {
            if (viewController.PresentedViewController != null)
                viewController.DismissViewController(viewController.PresentedViewController);

            viewController.OnDismiss();
            viewController.GameObject.transform.SetParent(null, false);
            viewController.GameObject.SetActive(false);
            viewController.ParentViewController = null;
            
            if (viewController == PresentedViewController)
                PresentedViewController = null;
        }
        
        /// <summary>
        /// Detaches from the parent, if there is one, and destroys the view by default. Passing
        /// false keeps the view for reuse, as SceneWireframe does with its overlays.
        /// </summary>
        public void AutoDismiss(bool destroy = true)
        {
            ParentViewController?.DismissViewController(this);
            if (destroy)
                DestroyView();
        }

        public void DestroyView()
        {
            if (GameObject != null)
                Object.Destroy(GameObject);
        }

        /// <summary>
        /// Follows PresentedViewController links to the deepest controller, and returns this
        /// controller when nothing is presented.
        /// </summary>
        public ViewController TopMostViewController
        {
            get
            {
                var vc = this;
                while (vc.PresentedViewController != null)
                    vc = vc.PresentedViewController;
                return vc;
            }
        }
    }
}
