// Stands in for Pitaya's MainQueueDispatcher: runs the client's callbacks on the main thread, from the player loop.
using System;
using System.Collections.Concurrent;
using UnityEngine;

namespace Pitaya {
    internal static class MainQueueDispatcher {
        private static readonly ConcurrentQueue<Action> queue = new ConcurrentQueue<Action>();

        static MainQueueDispatcher() {
            EngineLoop.Updated += Drain;
        }

        public static void Post(Action action) => queue.Enqueue(action);

        private static void Drain() {
            while (queue.TryDequeue(out var action)) { action(); }
        }
    }
}
