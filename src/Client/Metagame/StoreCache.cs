/*
 * Holds the store offers from the server, sorted by expiry, and answers whether any are still
 * unexpired against AppDateTime.UtcNow. Each UpdateCache also picks at most one newly arrived
 * offer, other than "starterOffer", which GetPendingPresentOffer hands out once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BRIBEVEL.Kart.Client.Gameplay;
using BRIBEVEL.Kart.Utils.Analytics;

namespace BRIBEVEL.Kart.Client.Metagame {
    public class StoreCache : MetagameCache {
        public List<Protos.Offer> Offers { get; private set; }

        public bool HasOfferAvailable {
            get {
                if (Offers != null && Offers.Count > 0) {
                    return Offers.Any(o => o.ExpiresAt.ToDateTime() > AppDateTime.UtcNow);
                }

                return false;
            }
        }

        /// <summary>
        /// First throws when no offer is unexpired; HasOfferAvailable tests the same condition.
        /// After the sort this is the soonest-expiring unexpired offer.
        /// </summary>
        public Protos.Offer NextExpiringOffer => Offers?.First(o => o.ExpiresAt.ToDateTime() > AppDateTime.UtcNow);

        public int AmountAvailableOffers => Offers?.Count(o => o.ExpiresAt.ToDateTime() > AppDateTime.UtcNow) ?? 0;

        Protos.Offer OfferToPresent { get; set; }

        public void UpdateCache(List<Protos.Offer> offers) {
            // Must run before Offers is replaced, since it compares the new list with the previous
            // one.
            SetOfferToPresent(offers);
            Offers = offers;
            // Sorts the passed list itself, ascending by expiry seconds.
            Offers.Sort((a, b) => (int)(a.ExpiresAt.Seconds - b.ExpiresAt.Seconds));
            NotifyObservers();
        }

        public Protos.Offer GetOffer(string offerId) {
            return Offers?.FirstOrDefault(o => o.OfferId == offerId);
        }

        public void RemoveOffer(string offerId) {
            Offers?.Remove(GetOffer(offerId));

            NotifyObservers();
        }

        /// <summary>
        /// Does nothing on the first update, when there is no previous list, so no offer is picked
        /// then; otherwise takes the first new id in list order.
        /// </summary>
        void SetOfferToPresent(List<Protos.Offer> offers) {
            if (Offers != null && offers != null && offers.Count != 0) {
                foreach (var offer in offers) {
                    if (Offers == null || !Offers.Exists(o => o.OfferId == offer.OfferId)) {
                        if (offer.OfferId != "starterOffer") {
                            OfferToPresent = offer;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Clears the pending offer, so each picked offer is returned once.
        /// </summary>
        public Protos.Offer GetPendingPresentOffer() {
            var offer = OfferToPresent;
            OfferToPresent = null;
            return offer;
        }
    }
}
