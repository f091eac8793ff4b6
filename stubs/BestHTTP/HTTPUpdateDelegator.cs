// Stands in for BestHTTP's HTTPUpdateDelegator: a hidden object whose Update hands finished requests to the game on the main thread.
using System;
using System.Collections.Concurrent;
using UnityEngine;

namespace BestHTTP
{
    internal class HTTPUpdateDelegator : MonoBehaviour
    {
        static readonly ConcurrentQueue<Action> finished = new ConcurrentQueue<Action>();
        static HTTPUpdateDelegator instance;

        /// <summary>
        /// Called on the main thread before a request goes out, so the object exists to deliver it.
        /// </summary>
        internal static void CheckInstance()
        {
            if (instance != null) return;
            GameObject go = new GameObject("HTTP Update Delegator");
            DontDestroyOnLoad(go);
            instance = go.AddComponent<HTTPUpdateDelegator>();
        }

        internal static void Enqueue(Action callback)
        {
            finished.Enqueue(callback);
        }

        void Update()
        {
            while (finished.TryDequeue(out Action callback)) callback();
        }
    }
}
