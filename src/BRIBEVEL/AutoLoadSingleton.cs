using System.Collections;
using UnityEngine;

namespace BRIBEVEL
{
    /// <summary>
    /// Summary description for Singleton.  This is a MonoBehaviour you can extend that will instantiate itself into a single unified instance that is constistent.
    /// it can be removed in generic release builds assuming the inheriting class uses preprocessor flags
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public abstract partial class AutoLoadSingleton<T> : Singleton<T> where T : MonoBehaviour
    {
        /// <summary>
        /// Native code may perform work during the shutdown process
        /// This bool blocks construction of the singleton so it can correctly free those objects on shutdown
        /// </summary>
        private static bool _quitting = false;

        /// <summary>
        /// Creates the instance on first use; it is still null if creation fails or the app is
        /// quitting.
        /// </summary>
        protected static T Instance
        {
            get
            {
                var instance = Singleton<T>.Instance;
                if(instance)
                    return instance;

                Create();

                return Singleton<T>.Instance;
            }
        }

        /// <summary>
        /// Coroutine form of Create: loads the prefab named after the full type name from Resources
        /// without blocking, then instantiates it.
        /// </summary>
        public static IEnumerator CreateAsync()
        {
            // Try to instantiate from prefab
            var filename = typeof(T).FullName ?? "empty";
            
            var request = Resources.LoadAsync(filename);
            yield return request;

            var newObject = (Object.Instantiate(((GameObject) request.asset).GetComponent<T>()));
            newObject.name = filename;
            Singleton<T>.Instance = newObject;
        }

        /// <summary>
        /// The prefab must sit in a Resources folder under T's full type name, e.g.
        /// "BRIBEVEL.Core.BuildInfo". Any failed step returns quietly and leaves the instance null.
        /// </summary>
        public static void Create()
        {
            // Once quitting, no new instance is made, so objects used during shutdown are not
            // recreated after Unity has destroyed them.
            if (_quitting)
                return;

            if(Singleton<T>.Instance != null)
                return;
            
            var prefab = Resources.Load(typeof(T).FullName) as GameObject;
            if(prefab == null)
                return;

            var component = prefab.GetComponent<T>();
            if(component == null)
                return;
                            
            var newObject = Object.Instantiate(component);
            if (!newObject)
                return;
            
            // Renamed so the object does not carry the "(Clone)" suffix Unity adds on Instantiate.
            newObject.name = typeof(T).FullName;
            Singleton<T>.Instance = newObject;
        }

        /// <summary>
        /// Subclasses that override this must call base, or the quitting flag is never set.
        /// </summary>
        protected virtual void OnApplicationQuit()
        {
            _quitting = true;
        }
    }
}
