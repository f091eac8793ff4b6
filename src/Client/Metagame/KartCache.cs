/*
 * Keeps the player's karts as a list rebuilt from server data and tracks which kart is equipped,
 * saving that choice in player prefs. Building and upgrading karts is delegated to KartFactory;
 * upgrades change the stored kart and notify observers, while previews work on a clone. The
 * ranking helpers order karts best first by tier, then rank, level and level bits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Protos;
using BRIBEVEL.Kart.Utils;
using Kart = BRIBEVEL.Kart.Client.Metagame.Kart;
using Random = UnityEngine.Random;

namespace BRIBEVEL.Kart.Client.Metagame
{
    public class KartCache : MetagameCache
    {
        private readonly KartFactory kartFactory;
        private const string kEquippedKartIdKey = "equippedKartId";

        public List<Kart> Karts { get; private set; }
        public KartFactory KartFactory => kartFactory;

        private string equippedKartId = string.Empty;

        /// <summary>
        /// When no id is stored, the getter picks the first kart and saves it to prefs without
        /// notifying, so reading this property can write prefs.
        /// </summary>
        public string EquippedKartId
        {
            get
            {
                if (string.IsNullOrWhiteSpace(equippedKartId))
                    SetEquippedKartId(Karts.FirstOrDefault()?.Id, false);
                return equippedKartId;
            }
            private set => equippedKartId = value;
        }

        public KartCache(KartFactory kartFactory)
        {
            this.kartFactory = kartFactory;
            Reset();
            // Assigned through the private setter, which does not write back to prefs. Reset runs
            // first so Karts exists for the getter's fallback.
            EquippedKartId = EnvPlayerPrefs.GetString(kEquippedKartIdKey, string.Empty);
        }

        public void SetEquippedKartId(string kartId, bool notify = true)
        {
            EquippedKartId = kartId;
            EnvPlayerPrefs.SetString(kEquippedKartIdKey, kartId);
            EnvPlayerPrefs.Save();
            if (notify) NotifyObservers();
        }

        private void Reset()
        {
            Karts = new List<Kart>();
        }

        public List<string> KartIds => Karts.Select(k => k.Id).ToList();
        public List<string> KartKeyTs => Karts.Select(k => k.KeyT).ToList();
        
        public string GetKartIdForKeyT(string kartKeyT)
        {
            foreach (var kart in Karts)
                if (kartKeyT == kart.KeyT)
                    return kart.Id;
            return null;
        }

        public Kart CreateKartById(string kartId) =>
            kartFactory.Create(kartId);
        
        /// <summary>
        /// Returns null when no kart has the id; SingleOrDefault throws if two karts share one.
        /// </summary>
        public Kart GetKart(string kartId) => Karts.SingleOrDefault(k => k.Id == kartId);

        public List<Kart> GetKarts(string[] kartIds) => Karts.Where(k => kartIds.Contains(k.Id)).ToList();

        /// <summary>
        /// Unity's integer Random.Range excludes the max, so any index in the list can be chosen;
        /// the list must not be empty.
        /// </summary>
        public Kart GetRandomKart() => Karts[Random.Range(0, Karts.Count)];

        public Kart GetRandomKartFromTiers(int[] tiers) =>
            kartFactory.CreateRandomKartFromTiers(tiers);

        public void UpgradeKartLevel(string kartId, int levelBits)
        {
            var kart = GetKart(kartId);
            kartFactory.UpgradeLevel(kart, levelBits);
            NotifyObservers();
        }

        /// <summary>
        /// Upgrades a clone and returns it without notifying, leaving the stored kart as it is.
        /// </summary>
        public Kart PreviewKart(Kart kart, int levelBits)
        {
            var fakeKart = kart.Clone();
            kartFactory.UpgradeLevel(fakeKart, levelBits);
            return fakeKart;
        }

        public void UpgradeKartRank(string kartId)
        {
            var kart = GetKart(kartId);
            kartFactory.UpgradeRank(kart);
            NotifyObservers();
        }

        public void UpdateCache(KartInventory data)
        {
            Karts = new List<Kart>();
            foreach (var kartInstance in data.Karts)
                Karts.Add(kartFactory.Create(kartInstance));

            NotifyObservers();
        }

        public string[] SortByBest(IList<string> kartIds)
        {
            var karts = Karts.Where(k => kartIds.Contains(k.Id)).ToList();
            
            // Sorts descending on Tier, then Rank, Level and LevelBits as tie-breakers. For
            // example, tier 2 rank 1 comes before tier 1 rank 5. Ids not found in Karts are
            // dropped.
            karts.Sort((a,b) => b.Tier == a.Tier ? b.Rank == a.Rank ? b.Level == a.Level ? 
                b.LevelBits == a.LevelBits ? 0 : 
                b.LevelBits - a.LevelBits : b.Level - a.Level : b.Rank - a.Rank : b.Tier - a.Tier);
            return karts.Select(k => k.Id).ToArray();
        }

        public Kart GetBestKart() => GetKart(SortByBest(KartIds).First());

        /// <summary>
        /// Sums CC over the top n from SortByBest; with fewer than n karts it sums them all.
        /// </summary>
        public int GetBestTeamCC(int n) => SortByBest(KartIds).Take(n).Sum(k => GetKart(k).CC);
    }
}
