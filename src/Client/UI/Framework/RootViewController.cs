/*
 * Root view controllers own a view instantiated from a prefab and show or hide it by toggling that
 * view's GameObject. The generic subclass instantiates the prefab, under a parent transform when
 * one is given, takes its T component as View, and exposes View's GameObject to the base. Present
 * activates the object before calling OnPresent, while Dismiss calls OnDismiss before
 * deactivating.
 */
using UnityEngine;

namespace BRIBEVEL.Kart.Client.UI.Framework {
    public abstract class RootViewController<T> : RootViewController where T : MonoBehaviour {
        public SceneWireframe Wireframe {
            get;
        }
        
        public T View {
            get;
        }
        
        protected RootViewController(GameObject viewPrefab, SceneWireframe wireframe, Transform parent = null) {
            this.Wireframe = wireframe;
            GameObject prefabInstance = parent == null ? Object.Instantiate(viewPrefab) : Object.Instantiate(viewPrefab, parent);
            // If the prefab root has no T component, View is null and GameObject below also yields
            // null.
            View = prefabInstance.GetComponent<T>();
        }
        
        protected override GameObject GameObject
        {
            get
            {
                // Unity's overloaded equality makes a destroyed component compare equal to null,
                // so a destroyed view also yields null here.
                return this.View == null ? null : this.View.gameObject;
            }
        }
    }
    
    public abstract class RootViewController : ViewController {
        bool presented;
        
        public virtual bool ShouldPresent() {
            return true;
        }
        
        public void Present(){
            this.GameObject.SetActive(true);
            OnPresent();
            this.presented = true;
        }
        
        public void Dismiss() {
            OnDismiss();
            this.GameObject.SetActive(false);
        }
        
        public abstract void OnApplicationFocus(bool focus);
        
        public abstract void OnApplicationPause(bool pause);
    }
}
