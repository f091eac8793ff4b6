/*
 * Opens a gacha through the queued itemHandler route and, on success, applies the response to the
 * local caches before handing it to the caller. Rewards go to the inventory and to player
 * currencies. The kart, gacha and store caches are refreshed only from the parts of the response
 * that are present.
 */
using System;
using System.Linq;
using BRIBEVEL.Kart.Client.Gameplay;
using BRIBEVEL.Kart.Utils.Analytics;

namespace BRIBEVEL.Kart.Client.Metagame {
    public class GachaClient {
        private readonly MetagameClientQueue queue;
        private readonly InventoryCache inventoryCache;
        private readonly PlayerCache playerCache;
        private readonly KartCache kartCache;
        private readonly StoreCache storeCache;
        private readonly GachaCache gachaCache;

        public GachaClient(MetagameClientQueue queue, InventoryCache inventoryCache, PlayerCache playerCache, KartCache kartCache, StoreCache storeCache, GachaCache gachaCache) {
            this.queue = queue;
            this.inventoryCache = inventoryCache;
            this.playerCache = playerCache;
            this.kartCache = kartCache;
            this.storeCache = storeCache;
            this.gachaCache = gachaCache;
        }

        public void OpenGacha(string id, string openMethod, string currency, Action<Protos.OpenGachaResponse> success, Action<string> failure) {
            var props = new Protos.OpenGachaArgs() { GachaId = id, Currency = currency, OpenMethod = openMethod };
            queue.Request<Protos.OpenGachaResponse>("metagame.itemHandler.openGacha", props, (res) => {
                var item = gachaCache.GetGachaItem(id);

                // The hard-currency check reads the cost from the cached gacha item, not from the
                // response, so analytics reports the cost the client already knew.
                if (item.Gacha.GachaCost.Currency == "hard") {
                    AnalyticsUtils.SpentHardCurrency("OpenGacha", id, item.Gacha.GachaCost.Cost);
                }

                var rewardMap = res.Reward?.ToRewardMap();
                rewardMap?.GiveItemsTo(inventoryCache);
                rewardMap?.GiveCurrenciesTo(playerCache);

                if (res.Inventory?.Kart != null) { kartCache.UpdateCache(res.Inventory.Kart); }
                if (res.Inventory?.Gacha != null) { gachaCache.UpdateCache(res.Inventory.Gacha); }
                // An empty offer list leaves the store cache untouched rather than clearing it.
                if (res.Offers != null && res.Offers.Count > 0) { storeCache.UpdateCache(res.Offers.ToList()); }

                success?.Invoke(res);
            }, (code, message) => {
                // Only the message reaches the caller; the error code is dropped.
                failure?.Invoke(message);
            });
        }
    }
}
