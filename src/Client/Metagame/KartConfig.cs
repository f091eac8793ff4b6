/*
 * Gives a read-only view over a JSON config with "karts" and "kartShop" sections. It answers shop
 * price lookups, random kart picks by tier, and kart lookup by part id. Every call walks the JSON
 * again rather than caching anything. A missing key behaves however the JSON library's Get does.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using BRIBEVEL.Kart.Utils;

namespace BRIBEVEL.Kart.Client.Metagame
{
    public class KartConfig
    {
        private readonly SimpleJson.JsonObject karts;
        private readonly SimpleJson.JsonObject kartShop;

        public KartConfig(SimpleJson.JsonObject data)
        {
            this.karts = data.Get<SimpleJson.JsonObject>("karts");
            this.kartShop = data.Get<SimpleJson.JsonObject>("kartShop");
        }

        public string[] KartKeys
        {
            get { return this.karts.Keys.ToArray(); }
        }

        public string[] KartShopKeys
        {
            get { return this.kartShop.Keys.ToArray(); }
        }

        /// <summary>
        /// The kart entry and its "cost" object must exist. Only a missing "hard" price falls back
        /// to -1, and ShopSoftCost does the same for "soft".
        /// </summary>
        public int ShopHardCost(string kartKey)
        {
            return this.kartShop.Get<SimpleJson.JsonObject>(kartKey).Get<SimpleJson.JsonObject>("cost").GetWithDefault<int>("hard", -1);
        }

        public int ShopSoftCost(string kartKey)
        {
            return this.kartShop.Get<SimpleJson.JsonObject>(kartKey).Get<SimpleJson.JsonObject>("cost").GetWithDefault<int>("soft", -1);
        }

        /// <summary>
        /// Collects each kart whose "tier" is in tiers, then picks one uniformly. The int overload
        /// of Random.Range excludes its maximum, so with three matches the index is 0, 1 or 2. An
        /// empty tiers array, or no matching kart, returns an empty string.
        /// </summary>
        public string GetRandomKartId(int[] tiers)
        {
            List<string> kartKeys = this.karts.Keys.ToList();
            List<string> availableKartsInTiers = new List<string>();
            foreach(string kartKey in kartKeys)
            {
                int kartTier = this.Kart(kartKey).Get<int>("tier");
                if(tiers.Contains(kartTier))
                {
                    availableKartsInTiers.Add(kartKey);
                }
            }

            if (availableKartsInTiers.Count <= 0)
                return string.Empty;

            return availableKartsInTiers[Random.Range(0, availableKartsInTiers.Count)];
        }

        /// <summary>
        /// Only the first element of each kart's "parts" array is compared. When no kart matches, a
        /// fixed default kart key is returned instead of null or empty.
        /// </summary>
        public string FindKartKeyFromPartId(string partId)
        {
            List<string> kartKeys = this.karts.Keys.ToList();
            foreach(string kartKey in kartKeys)
            {
                string part = this.Kart(kartKey).Get<SimpleJson.JsonArray>("parts")[0].ToString();
                
                if(part == partId)
                    return kartKey;
            }
            return "RED_KART_T1";
        }

        private SimpleJson.JsonObject Kart(string kartId)
        {
            return this.karts.Get<SimpleJson.JsonObject>(kartId);
        }
    }
}
