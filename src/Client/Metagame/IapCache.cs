/*
 * Lazily builds a dictionary of in-app purchase items keyed by id from IapConfig. The first
 * GetIaps or GetIap call fills it and later calls reuse the same instance. GetIap throws
 * KeyNotFoundException for an unknown id.
 */
using System.Collections.Generic;

namespace BRIBEVEL.Kart.Client.Metagame
{
    public class IapCache : MetagameCache
    {
        private readonly IapConfig iapConfig;
        IDictionary<string, IapItem> IapItems { get; set; }

        public IapCache(IapConfig iapConfig)
        {
            this.iapConfig = iapConfig;
        }

        public IapItem GetIap(string iapId)
        {
            var iaps = GetIaps();
            return iaps[iapId];
        }

        public IDictionary<string, IapItem> GetIaps()
        {
            if (IapItems != null) return IapItems;
            IapItems = new Dictionary<string, IapItem>();
            foreach (var iap in iapConfig.GetIaps())
            {
                IapItems.Add(iap.Id, iap);
            }
            return IapItems;
        }
    }
}
