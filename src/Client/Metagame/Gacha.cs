/*
 * Describes a gacha by id, cost and unlock time, with one subclass for each way of opening it.
 * Each subclass reports its way of opening as a short string from GetGachaOpenMethod. Amount and
 * timed gachas carry an empty cost, while fragment and currency gachas take a given cost. Only the
 * timed gacha can have a nonzero unlock time.
 */
using System;
using SimpleJson;
using BRIBEVEL.Kart.Utils;

namespace BRIBEVEL.Kart.Client.Metagame
{
    public class Gacha
    {
        public readonly string Id;
        public readonly GachaCost GachaCost;
        public readonly long TimeToUnlock;

        public Gacha(string id, GachaCost cost, long timeToUnlock)
        {
            Id = id;
            GachaCost = cost;
            TimeToUnlock = timeToUnlock;
        }

        public virtual string GetGachaOpenMethod()
        {
            return "";
        }

        /// <summary>
        /// TimeToUnlock is read as a number of seconds.
        /// </summary>
        public TimeSpan GetTimeSpanToUnlock()
        {
            return TimeSpan.FromSeconds(TimeToUnlock);
        }
    }

    public class AmountGacha : Gacha
    {
        /// <summary>
        /// An empty GachaCost has an empty currency and a cost of 0.
        /// </summary>
        public AmountGacha(string id) : base(id, new GachaCost(), 0)
        {
        }

        public override string GetGachaOpenMethod()
        {
            return "amount";
        }
    }

    public class TimedGacha : Gacha
    {
        public TimedGacha(string id, long timeToUnlock) : base(id, new GachaCost(), timeToUnlock)
        {
        }

        public override string GetGachaOpenMethod()
        {
            return "time";
        }
    }

    public class FragmentGacha : Gacha
    {
        public FragmentGacha(string id, GachaCost cost) : base(id, cost, 0)
        {
        }

        public override string GetGachaOpenMethod()
        {
            return "fragments";
        }
    }

    public class CurrencyGacha : Gacha
    {
        public CurrencyGacha(string id, GachaCost cost) : base(id, cost, 0)
        {
        }

        public override string GetGachaOpenMethod()
        {
            return "currency";
        }
    }
}
