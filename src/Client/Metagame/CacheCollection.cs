/*
 * Groups one instance of each metagame cache into a single serializable holder so they can be
 * passed around together; NotifyAll asks each one to raise its update event and skips any field
 * left null.
 */
using System;

namespace BRIBEVEL.Kart.Client.Metagame
{
    [Serializable]
    public class CacheCollection
    {
        public KartCache KartCache;
        public PlayerCache PlayerCache;
        public InventoryCache InventoryCache;
        public CupCache CupCache;
        public GachaCache GachaCache;
        public TutorialCache TutorialCache;
        public IapCache IapCache;
        public StoreCache StoreCache;
        public TaskCache TaskCache;

        /// <summary>
        /// A cache whose notifications are currently locked is still called here but stays silent.
        /// </summary>
        public void NotifyAll()
        {
            KartCache?.NotifyObservers();
            PlayerCache?.NotifyObservers();
            InventoryCache?.NotifyObservers();
            CupCache?.NotifyObservers();
            GachaCache?.NotifyObservers();
            TutorialCache?.NotifyObservers();
            IapCache?.NotifyObservers();
            StoreCache?.NotifyObservers();
            TaskCache?.NotifyObservers();
        }
    }
}
