/*
 * Wraps the "gachas" and "gachaFragments" JSON objects and builds new gacha objects from their
 * entries on each call. GetGachas sorts entries by a fixed priority table and GetGacha looks up
 * one id. Both hand the entry's JSON to InstantiateGacha, which picks a gacha subclass from the
 * cost currency, the unlock duration and the tutorial flag. Fragment entries become
 * GachaFragmentData objects holding their own id and the id of their gacha.
 */
using System.Collections.Generic;
using System.Linq;
using BRIBEVEL.Kart.Utils;

namespace BRIBEVEL.Kart.Client.Metagame
{
    public class GachaConfig
    {
        private readonly SimpleJson.JsonObject gachasData;
        private readonly SimpleJson.JsonObject gachaFragmentsData;
        public const string SoftCurrencyGachaId = "gachaSoft";
        public const string KartGachaId = "gachaCurrency";

        public GachaConfig(SimpleJson.JsonObject data)
        {
            this.gachasData = data.Get<SimpleJson.JsonObject>("gachas");
            this.gachaFragmentsData = data.Get<SimpleJson.JsonObject>("gachaFragments");
        }

        public string[] GachaIds
        {
            get
            {
                return this.gachasData.Keys.ToArray();
            }
        }

        public List<GachaFragmentData> GachaFragments
        {
            get
            {
                // Builds a fresh list of new objects on each read.
                return this.gachaFragmentsData.Keys.Select(k => new GachaFragmentData(this.gachaFragmentsData.Get<SimpleJson.JsonObject>(k))).ToList();
            }
        }

        /// <summary>
        /// Checks run in order: a "hard" or "soft" cost gives CurrencyGacha and "fragment" gives
        /// FragmentGacha even when unlockDuration is set; only then does a positive unlockDuration
        /// give TimedGacha, then a true "tutorial" flag AmountGacha, and otherwise a plain Gacha.
        /// </summary>
        private Gacha InstantiateGacha(SimpleJson.JsonObject gachaData)
        {
            string gachaId = gachaData.Get<string>("id");
            // Without a "cost" key the currency is empty and the amount 0, which matches none of
            // the currency cases below.
            GachaCost gachaCost = new GachaCost("", 0);
            if (gachaData.ContainsKey("cost"))
            {
                SimpleJson.JsonObject costData = gachaData.Get<SimpleJson.JsonObject>("cost");
                // Only the first key is read, e.g. {"soft": 500} gives currency "soft" and amount
                // 500; an empty cost object makes First throw InvalidOperationException.
                string currencyType = costData.Keys.First();
                gachaCost = new GachaCost(currencyType, costData.Get<int>(currencyType));
            }
            long unlockDuration = gachaData.GetWithDefault<long>("unlockDuration", 0);

            if (gachaCost.Currency == "hard" || gachaCost.Currency == "soft")
            {
                return new CurrencyGacha(gachaId, gachaCost);
            }

            if (gachaCost.Currency == "fragment")
            {
                return new FragmentGacha(gachaId, gachaCost);
            }

            if (unlockDuration > 0)
            {
                return new TimedGacha(gachaId, unlockDuration);
            }
            if (gachaData.ContainsKey("tutorial") && gachaData.Get<bool>("tutorial"))
            {
                return new AmountGacha(gachaId);
            }

            return new Gacha(gachaId, gachaCost, unlockDuration);


        }

        public List<Gacha> GetGachas()
        {
            // Ids missing from the priority table get int.MaxValue and sort last; OrderBy is
            // stable, so ties keep the order in which the keys enumerate.
            return this.gachasData.Keys.OrderBy(key => this.GachaPriorityById(key)).Select(key => this.gachasData.Get<SimpleJson.JsonObject>(key)).Select(this.InstantiateGacha).ToList();
        }

        public Gacha GetGacha(string gachaId)
        {
            if (!this.gachasData.ContainsKey(gachaId))
            {
                return null;
            }

            SimpleJson.JsonObject gachaData = this.gachasData.Get<SimpleJson.JsonObject>(gachaId);
            return this.InstantiateGacha(gachaData);
        }


        /// <summary>
        /// Lower numbers sort first, e.g. "gachaTime" gives 1, KartGachaId gives 9 and an unlisted
        /// id int.MaxValue; the table is rebuilt on every call.
        /// </summary>
        public int GachaPriorityById(string gachaId)
        {
            Dictionary<string, int> gachaPriorityById = new Dictionary<string, int>
            {
                { "gachaTime", 1 },
                { "gachaDaily", 2 },
                { "gachaFragmentsPremium", 3 },
                { "gachaFragmentsTier2", 4 },
                { "gachaFragmentsTier3", 5 },
                { "gachaFragmentsTier4", 6 },
                { "gachaFragmentsTier5", 7},
                { KartGachaId, 9 },
                { "gachaTutorial0", 10},
                { SoftCurrencyGachaId, 11 }
            };

            if(!gachaPriorityById.ContainsKey(gachaId))
            {
                return int.MaxValue;
            }
            return gachaPriorityById[gachaId];
        }
    }

    /// <summary>
    /// Properties can only be set by this class or subclasses; the constructor fills them from the
    /// fragment's "id" and "gachaId" fields.
    /// </summary>
    public class GachaFragmentData
    {
        public string Id { get; protected set; }
        public string GachaId { get; protected set; }

        public GachaFragmentData(SimpleJson.JsonObject json)
        {
            this.Id = json.Get<string>("id");
            this.GachaId = json.Get<string>("gachaId");
        }
    }
}
