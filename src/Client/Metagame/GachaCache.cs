/*
 * Holds the player's gacha items keyed by gacha id and decides which of them can be opened.
 * UpdateCache rebuilds the dictionary from a server inventory message and SaveGachaItem patches
 * one entry, and each then notifies observers. Gacha definitions and fragment links come from the
 * injected GachaConfig. Ids missing from the dictionary yield throwaway empty items rather than
 * failing.
 */
using System;
using System.Collections.Generic;
using BRIBEVEL.Kart.Client.UI.Framework;

namespace BRIBEVEL.Kart.Client.Metagame
{
    public class GachaCache : MetagameCache
    {
        private readonly GachaConfig gachaConfig;
        public Dictionary<string, GachaItem> GachaItems { get; set; }

        public GachaCache(GachaConfig gachaConfig)
        {
            this.gachaConfig = gachaConfig;
            // Starts with an empty dictionary so GetGachaItem and OpenableGachaIds work before the
            // first UpdateCache.
            Reset();
        }

        public GachaItem GetGachaItem(string itemId)
        {
            if (!GachaItems.ContainsKey(itemId))
            {
                // An unowned gacha gets a fresh item with zero amount, zero fragments, the
                // earliest possible availability time and an empty fragment id. That item is not
                // stored in the dictionary.
                return new GachaItem(GetGacha(itemId), 0, DateTime.MinValue, 0, string.Empty);
            }

            return GachaItems[itemId];
        }

        void Reset()
        {
            GachaItems = new Dictionary<string, GachaItem>();
        }

        public void UpdateCache(Protos.GachaInventory data)
        {
            // Clearing first means gachas missing from the new inventory disappear. A duplicate
            // GachaId in the message makes Dictionary.Add throw.
            Reset();
            var gachaFragments = gachaConfig.GachaFragments;
            foreach (var gachaInstance in data.Gachas)
            {
                // The fragment link is matched by gacha id. When none matches, the item's fragment
                // id is null.
                GachaFragmentData gachaFragment = gachaFragments.Find(gfd => gfd.GachaId == gachaInstance.GachaId);
                GachaItems.Add(gachaInstance.GachaId,
                    new GachaItem(GetGacha(gachaInstance.GachaId),
                        gachaInstance.Amount,
                        gachaInstance.TimeToBeAvailable.ToDateTime(),
                        gachaInstance.Fragments,
                        gachaFragment?.Id));
            }
            
            NotifyObservers();
        }

        public void SaveGachaItem(GachaItem item)
        {
            GachaItems[item.Gacha.Id] = item;
            NotifyObservers();
        }

        public List<Gacha> GetCurrencyGachas()
        {
            var gachas = new List<Gacha>();
            foreach (var gacha in gachaConfig.GetGachas())
            {
                if (gacha.GachaCost.Currency == "hard") gachas.Add(gacha);
            }

            return gachas;
        }

        public List<Gacha> GetFragmentGachas()
        {
            var gachas = new List<Gacha>();
            foreach (var gacha in gachaConfig.GetGachas())
            {
                if (gacha.GachaCost.Currency == "fragment") gachas.Add(gacha);
            }

            return gachas;
        }

        public List<Gacha> GetTimedGachas()
        {
            var gachas = new List<Gacha>();
            foreach (var gacha in gachaConfig.GetGachas())
            {
                if (gacha.TimeToUnlock <= 0) continue;
                gachas.Add(gacha);
            }

            return gachas;
        }

        public Gacha GetGacha(string gachaId)
        {
            return gachaConfig.GetGacha(gachaId);
        }

        public bool CanOpen(GachaItem gachaItem, int soft, int hard)
        {
            // Owned copies win regardless of type, so an item with Amount 2 opens even without any
            // currency.
            if (gachaItem.Amount > 0)
            {
                return true;
            }

            if (gachaItem.Gacha is CurrencyGacha)
            {
                switch (gachaItem.Gacha.GachaCost.Currency)
                {
                    case "hard":
                        // Example: a cost of 100 hard with hard = 120 returns true, and with hard
                        // = 80 returns false.
                        return hard >= gachaItem.Gacha.GachaCost.Cost;
                    case "soft":
                        return soft >= gachaItem.Gacha.GachaCost.Cost;
                    default:
                        return false;
                }
            }

            if (gachaItem.Gacha is FragmentGacha)
            {
                return gachaItem.Fragments >= gachaItem.Gacha.GachaCost.Cost;
            }

            if (gachaItem.Gacha is TimedGacha)
            {
                // An item from GetGachaItem's fallback carries DateTime.MinValue, so an unowned
                // timed gacha counts as available.
                return gachaItem.TimeToBeAvailable <= AppDateTime.UtcNow;
            }

            return gachaItem.Gacha is AmountGacha && gachaItem.Amount > 0;
        }

        public string[] OpenableGachaIds(int soft, int hard)
        {
            var gachasIdsOpen = new List<string>();
            
            // Only cached items are checked, so gachas the player has never received are not
            // listed.
            foreach(var gachaItem in GachaItems)
            {
                if (CanOpen(gachaItem.Value, soft, hard))
                {
                    gachasIdsOpen.Add(gachaItem.Value.Gacha.Id);
                }
            }

            return gachasIdsOpen.ToArray();
        }
    }
}
