/*
 * Reuses GameObjects built by a factory the caller supplies. Each new object gets a PoolObject
 * component that points back to its pool, and each is parented under one holder object. Get hands
 * out the most recently freed object and activates it, or builds a fresh one when the free list is
 * empty and auto-resize is on. Objects re-enter the free list through Return, which PoolObject
 * schedules 0.1 seconds after its object is disabled.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BRIBEVEL.Kart.Utils
{
    public class PoolObject : MonoBehaviour
    {
        public ObjectPool ParentPool { private get; set; }

        private void OnDisable()
        {
            Invoke(nameof(Return), 0.1f);
        }

        private void Return()
        {
            // If ParentPool was never set, the null-conditional call leaves the object alone.
            ParentPool?.Return(gameObject);
        }
    }

    public class ObjectPool
    {
        public delegate GameObject InstantiateDelegate();

        readonly GameObject holder;
        readonly List<GameObject> objects;
        readonly List<GameObject> availableObjects;
        readonly InstantiateDelegate instantiate;
        readonly bool autoResize = false;

        public ObjectPool(InstantiateDelegate instantiate, string name, int size, bool autoResize)
        {
            this.instantiate = instantiate;
            this.autoResize = autoResize;
            this.objects = new List<GameObject>(size);
            this.availableObjects = new List<GameObject>(size);

            this.holder = new GameObject("Pool [" + name + "] (" + size.ToString() + ")");

            for (int i = 0; i < size; i++)
            {
                GameObject obj = NewObject();
                obj.name = name + " " + i;
                obj.SetActive(false);
            }
        }

        public GameObject Get()
        {
            // Objects are taken from the end of the list, so the last one returned is reused first
            // and removing it shifts no other elements.
            int objectToGetIndex = this.availableObjects.Count - 1;
            if (this.availableObjects.Count > 0)
            {
                // Unity's overloaded == treats a destroyed object as null, and an entry like that
                // at the end makes Get return null.
                if (this.availableObjects[objectToGetIndex] == null)
                {
                    //the object is used somewhere else in another scene, so return null
                    return null;
                }

                GameObject obj = this.availableObjects[objectToGetIndex];

                this.availableObjects.RemoveAt(objectToGetIndex);

                obj.SetActive(true);

                return obj;
            }
            else if (autoResize)
            {
                GameObject obj = NewObject();
                this.objects.Add(obj);
                return obj;
            }
            else
            {
                return null;
            }
        }

        public void Return(GameObject obj)
        {
            this.availableObjects.Add(obj);
            // Return resets the parent, local position and local rotation, but leaves the active
            // state and scale unchanged.
            obj.transform.SetParent(this.holder.transform);
            obj.transform.localPosition = Vector3.zero;
            obj.transform.localEulerAngles = Vector3.zero;
        }

        public void Clear()
        {
            foreach (var obj in this.objects)
                GameObject.Destroy(obj);

            this.objects.Clear();
            this.availableObjects.Clear();
        }

        private GameObject NewObject()
        {
            // The factory must return a non-null GameObject. A PoolObject is added only when the
            // object has none, and its ParentPool is always set to this pool.
            var obj = this.instantiate();
            var component = obj.GetComponent<PoolObject>();
            if (component == null)
                component = obj.AddComponent<PoolObject>();
            component.ParentPool = this;
            this.objects.Add(obj);
            obj.transform.SetParent(this.holder.transform);
            return obj;
        }
    }
}
