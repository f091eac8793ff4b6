/*
 * Three base classes each pair a singleton kind with a duplicate check and DontDestroyOnLoad, so
 * the manager survives scene loads.
 */
using UnityEngine;

namespace BRIBEVEL
{
    public abstract class Manager<T> : Singleton<T> where T : MonoBehaviour
    {
        protected virtual void Awake()
        {
            // A second instance of the same manager throws here; the first one stays registered.
            if (IsValid)
            {
                throw new UnityException("Duplicated manager");
            }
            DontDestroyOnLoad(gameObject);
        }
    }

    public abstract class AutoLoadManager<T> : AutoLoadSingleton<T> where T : MonoBehaviour
    {
        protected virtual void Awake()
        {
            if (IsValid)
            {
                throw new UnityException("Duplicated manager");
            }
            DontDestroyOnLoad(gameObject);
        }
    }

    public abstract class AutoCreateManager<T> : AutoCreateSingleton<T> where T : MonoBehaviour
    {
        protected virtual void Awake()
        {
            if (IsValid)
            {
                throw new UnityException("Duplicated manager");
            }
            DontDestroyOnLoad(gameObject);
        }
    }
}
