// Part of the Pitaya stand-in (as Pitaya's main-queue dispatcher): runs the client's callbacks on the main thread, from the player loop.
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

        /// <summary>
        /// Runs what was queued before this frame's turn; what those callbacks queue waits a frame.
        /// </summary>
        private static void Drain() {
            for (var count = queue.Count; count > 0 && queue.TryDequeue(out var action); count--) { action(); }
        }
    }
}
