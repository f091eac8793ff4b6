/*
 * Base for the metagame caches: NotifyObservers raises CacheUpdated unless updates are locked, so
 * a subclass can make several changes and announce them once.
 */
using System;

namespace BRIBEVEL.Kart.Client.Metagame
{
    public class MetagameCache
    {
        public event Action CacheUpdated;
        private bool shouldNotifyObservers;

        protected MetagameCache()
        {
            shouldNotifyObservers = true;
        }

        public void LockCacheUpdated()
        {
            shouldNotifyObservers = false;
        }

        /// <summary>
        /// The lock is a single flag, not a counter, so the first unlock ends all nested locks.
        /// </summary>
        public void UnlockCacheUpdated(bool triggerNotify)
        {
            shouldNotifyObservers = true;
            if (triggerNotify)
                CacheUpdated?.Invoke();
        }


        public void NotifyObservers()
        {
            if (shouldNotifyObservers)
                CacheUpdated?.Invoke();
        }
    }
}
