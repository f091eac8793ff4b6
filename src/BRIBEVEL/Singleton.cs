/*
 * Gives a MonoBehaviour type one static instance. The lookup uses the cached field first and then
 * FindObjectOfType. AutoCreateSingleton adds on-demand creation of a GameObject named after the
 * type, which is stopped once the application starts quitting. OnDestroy clears the field only
 * when the registered instance itself is destroyed.
 */
using UnityEngine;
using UnityEngine.Assertions;

namespace BRIBEVEL
{
    public abstract class Singleton<T> : MonoBehaviour
        where T : MonoBehaviour
    {
        private static T _instance;

        protected static T Instance
        {
            get
            {
                // Unity's bool conversion treats a destroyed object as false, so it is looked up
                // again.
                if (_instance)
                {
                    return _instance;
                }

                _instance = FindObjectOfType(typeof(T)) as T;

                if (_instance)
                {
                    return _instance;
                }

                return null;
            }
            set
            {
                _instance = value;
            }
        }

        protected virtual void OnDestroy()
        {
            if (_instance == this)
            {
                Clear();
            }
        }

        public void Clear()
        {
            _instance = null;
        }

        public void Reset()
        {
            if (_instance != null)
            {
                // Destroying the GameObject runs OnDestroy, which clears the field.
                DestroyImmediate(_instance.gameObject);
            }
        }

        public static bool IsValid
        {
            get
            {
                return _instance != null;
            }
        }
    }

    public abstract partial class AutoLoadSingleton<T> : Singleton<T>
        where T : MonoBehaviour
    {
        protected virtual void Awake()
        {
            if (IsValid)
            {
                throw new UnityException("Duplicated singleton");
            }
            DontDestroyOnLoad(gameObject);
        }
    }

    /// Auto creation of the instance.
    public abstract class AutoCreateSingleton<T> : Singleton<T>
        where T : MonoBehaviour
    {
        protected static new T Instance
        {
            get
            {
                T instance = Singleton<T>.Instance;

                if (instance)
                {
                    return instance;
                }

                // Create does nothing while quitting, so this getter can still return null.
                Create();

                return Singleton<T>.Instance;
            }
        }

        /// <summary>
        /// Force instanciation of singleton without using Instance getter
        /// </summary>
        public static void Create()
        {
            if (_quitting || Singleton<T>.Instance != null)
            {
                return;
            }

            // AddComponent runs Awake before this assignment, so the field is still unset during
            // the new object's Awake.
            Singleton<T>.Instance = new GameObject(typeof(T).FullName).AddComponent<T>();
        }

        private static bool _quitting = false;
        protected virtual void OnApplicationQuit()
        {
            // Stops Create from building a new object during shutdown after the old one is
            // destroyed.
            _quitting = true;
        }
    }
}
