/*
 * Keeps an energy pool that gains one unit every secondsForIncrement seconds up to MaxAmount, with
 * no timer running. The stored count is brought up to date only when Amount is read, by stepping
 * through the recovery times that have already passed. Use spends energy, Refill fills the pool,
 * and FullRechargeEnergyTime projects when it will be full.
 */
using System;

namespace BRIBEVEL.Kart.Client.Metagame
{
    public class EnergyWrapper
    {
        int lazyAmount;
        DateTime lastRecoverDate;
        DateTime nextRecoverDate;
        readonly long secondsForIncrement;

        public EnergyWrapper(int amount, int maxAmount, DateTime lastRecoverDate, long secondsForIncrement)
        {
            // MaxAmount must be set first, because the Amount setter clamps against it.
            MaxAmount = maxAmount;
            Amount = amount;
            this.lastRecoverDate = lastRecoverDate;
            this.secondsForIncrement = secondsForIncrement;
            NextRecoverDate = lastRecoverDate.AddSeconds(secondsForIncrement);
        }

        DateTime NextRecoverDate
        {
            // While the pool is full there is nothing to wait for, so the next recovery reads as
            // now.
            get { return (IsMaxed) ? AppDateTime.UtcNow : nextRecoverDate; }
            set { nextRecoverDate = value; }
        }

        public bool IsMaxed
        {
            get { return lazyAmount >= MaxAmount; }
        }

        public void Use(int useAmount)
        {
            // Spending from a full pool starts a new recovery period from now rather than from an
            // old date.
            if (Amount >= MaxAmount)
            {
                NextRecoverDate = AppDateTime.UtcNow.AddSeconds(secondsForIncrement);
            }
            Amount -= useAmount;
        }

        public void Refill()
        {
            Amount = MaxAmount;
        }




        public int Amount
        {
            get
            {
                if (IsMaxed)
                {
                    return MaxAmount;
                }

                var updatedAmount = lazyAmount;

                var now = AppDateTime.UtcNow;
                // Example: 2 of 5, next recovery at 10:00, 600-second steps, read at 10:15. Units
                // arrive at 10:00 and 10:10, which gives 4, and the next one is due at 10:20.
                while (true)
                {
                    if (updatedAmount >= MaxAmount)
                    {
                        break;
                    }

                    if (now < NextRecoverDate)
                    {
                        break;
                    }

                    lastRecoverDate = now;
                    updatedAmount++;
                    NextRecoverDate = NextRecoverDate.AddSeconds(secondsForIncrement);
                }

                Amount = updatedAmount;

                return lazyAmount;
            }
            private set { lazyAmount = Math.Min(MaxAmount, value); }
        }

        public int MaxAmount { get; set; }

        /// <summary>
        /// Example: Amount 3, target 5, 60-second steps. The next recovery gives the 4th unit, and
        /// one loop pass adds 60 seconds for the 5th.
        /// </summary>
        DateTime GetRechargeEnergyTime(int amount)
        {
            if (Amount >= amount)
            {
                return AppDateTime.UtcNow;
            }

            var rechargeTime = NextRecoverDate;
            for (var it = Amount; it < amount - 1; it++)
            {
                rechargeTime = rechargeTime.AddSeconds(secondsForIncrement);
            }

            return rechargeTime;
        }

        public DateTime FullRechargeEnergyTime
        {
            get { return GetRechargeEnergyTime(MaxAmount); }
        }
    }
}
