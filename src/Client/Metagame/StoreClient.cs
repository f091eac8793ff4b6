/*
 * Fetches available offers and buys offers through the metagame queue. After a purchase it credits
 * the reward currencies, minus the cached offer's price, to the player cache. It then refreshes
 * the inventory, kart and gacha caches, removes the offer from the store cache, and hands the raw
 * reward to success. Failure callbacks receive only the server code.
 */
using System;
using Protos;
using BRIBEVEL.Kart.Utils.Analytics;

namespace BRIBEVEL.Kart.Client.Metagame
{
    public class StoreClient
    {
        private readonly MetagameClientQueue queue;
        private readonly StoreCache storeCache;
        private readonly PlayerCache playerCache;
        private readonly InventoryCache inventoryCache;
        private readonly KartCache kartCache;
        private readonly GachaCache gachaCache;

        public StoreClient(MetagameClientQueue queue, StoreCache storeCache, PlayerCache playerCache,
            InventoryCache inventoryCache, KartCache kartCache, GachaCache gachaCache)
        {
            this.queue = queue;
            this.storeCache = storeCache;
            this.playerCache = playerCache;
            this.inventoryCache = inventoryCache;
            this.kartCache = kartCache;
            this.gachaCache = gachaCache;
        }
        
        public void GetAvailableOffers(Action<OffersResponse> success, Action<string> failure)
        {
            // The request carries no arguments, and the response is passed through without
            // touching any cache.
            queue.Request<OffersResponse>("metagame.offerHandler.availableOffers", null, res =>
            {
                success?.Invoke(res);
            }, (code, message) =>
            {
                failure?.Invoke(code);
            });
        }

        public void BuyOffer(string offerId, Action<Protos.Reward> success, Action<string> failure)
        {
            var args = new BuyOfferArgs
            {
                OfferID = offerId
            };
            
            queue.Request<BuyOfferResponse>("metagame.offerHandler.buyOffer", args, res =>
            {
                // The offer is read from the cache before RemoveOffer below; if it is no longer
                // there, the price-based steps are skipped.
                var offer = storeCache.GetOffer(offerId);

                // Hard-currency spending is reported to analytics only when the cached offer has a
                // "hard" price.
                if (offer != null && offer.Price.Currencies_.ContainsKey("hard")) 
                {
                    AnalyticsUtils.SpentHardCurrency("BuyOffer", offerId, offer.Price.Currencies_["hard"]);
                }

                var resultingReward = res.Reward.ToRewardMap();
                
                // When the offer is not cached, no currencies are credited to the player at all.
                if (offer != null)
                {
                    resultingReward?.SubtractCurrencies(offer.Price.Currencies_.ToItemAmountMap());
                    resultingReward?.GiveCurrenciesTo(playerCache);
                }
                
                // Uses UpdateCache, while the race clients use UpdateCacheByType for their
                // inventory updates.
                inventoryCache.UpdateCache(res.Inventory);

                if (res.Inventory?.Kart != null)
                {
                    kartCache.UpdateCache(res.Inventory.Kart);
                }

                if (res.Inventory?.Gacha != null)
                {
                    gachaCache.UpdateCache(res.Inventory.Gacha);
                }
                
                // The offer is removed only after the caches are updated.
                storeCache.RemoveOffer(offerId);
                // Success gets the proto reward as received, not the map with the price
                // subtracted.
                success?.Invoke(res.Reward);
            }, (code, message) =>
            {
                failure?.Invoke(code);
            });
        }
    }
}
