/*
 * Reads player settings from a JSON object once, at construction. It keeps per-level max energy,
 * xp steps and level-up rewards, plus a single energy refresh duration and a refill cost. Levels
 * are 1-based, so level n reads array index n - 1.
 */
using System.Linq;
using SimpleJson;
using BRIBEVEL.Kart.Utils;

namespace BRIBEVEL.Kart.Client.Metagame
{
    public class PlayerConfig
    {
        readonly int[] maxEnergy;
        readonly int energyRefreshDuration;
        readonly int energyRefillCost;

        readonly int[] xpToLevelUp;
        readonly JsonArray levelUpRewardsData;

        public PlayerConfig(JsonObject data)
        {
            maxEnergy = data.Get<JsonArray>("maxEnergy").Select(System.Convert.ToInt32).ToArray();
            energyRefreshDuration = data.Get<int>("energyRefreshDuration");
            // Only the "hard" entry of the refill cost is kept, and it is 0 if missing.
            energyRefillCost = data.Get<JsonObject>("energyRefillCost").ToItemAmountMap().GetAmount("hard");
            xpToLevelUp = data.Get<JsonArray>("xpToLevelUp").Select(System.Convert.ToInt32).ToArray();
            levelUpRewardsData = data.Get<JsonArray>("levelUpRewards");
        }


        public int GetMaxEnergy(int level)
        {
            return maxEnergy[level - 1];
        }

        public RewardMap GetLevelUpReward(int level)
        {
            return ((JsonObject)levelUpRewardsData[level - 1]).ToRewardMap();
        }

        /// <summary>
        /// The level is not used; every level gets the same duration.
        /// </summary>
        public int GetEnergyRefreshDurationInSeconds(int level)
        {
            return energyRefreshDuration;
        }

        public int EnergyRefillCost
        {
            get { return energyRefillCost; }
        }

        /// <summary>
        /// Each xpToLevelUp entry is one step between levels, so 3 entries give 4 levels.
        /// </summary>
        public int MaxLevel => xpToLevelUp.Length + 1;

        /// <param name="level">The level we are checking</param>
        /// <returns>The xp needed to reach this level from previous one. -1 if its max level</returns>
        public int GetMaxXpForLevel(int level)
        {
            // Example with 3 entries: levels 1 to 3 return entries 0 to 2, and level 4 returns -1.
            if (level >= MaxLevel)
            {
                return -1;
            }

            return xpToLevelUp[level-1];
        }
    }
}
