/*
 * Holds kart upgrade settings from JSON as tiers, each with ranks, each with levels. All three are
 * numbered from 1 and read at index minus one. UpgradeConfig resolves a KartQuality's tier and
 * rank to a RankConfig, which reads gain, costs and per-level values from its JSON on every call.
 * CalculateTotalGain multiplies a tier base by each rank's level gains, and CC passes that gain
 * with the 50 and 350 bounds to MathUtils.NormalizeFromRange. EvaluateKartQualityByCC searches
 * every quality for ones whose CC is close to a target.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SimpleJson;
using BRIBEVEL.Kart.Utils;
using UnityEngine;

namespace BRIBEVEL.Kart.Client.Metagame
{
    public class RankConfig
    {
        readonly JsonObject data;

        public RankConfig(JsonObject data)
        {
            this.data = data;
        }

        public float GainPercentage()
        {
            // gainFactor is in ten-thousandths: 250 gives 0.025, a 2.5% gain per level.
            return data.Get<int>("gainFactor") / 10000f;
        }

        public int UpgradeSoftCost()
        {
            return data.Get<int>("softCost");
        }

        public ItemAmountMap NeededUpgradeItems()
        {
            return data.Get<JsonObject>("neededRankUpItems").ToItemAmountMap();
        }

        public int MaxLevel => XpToLevelUp.Count + 1;

        /// <summary>
        /// Returns the xpToLevelUp entry for the level, or 0 at the rank's last level, which has no
        /// entry.
        /// </summary>
        public int LevelBits(int level)
        {
            if (level > XpToLevelUp.Count)
            {
                return 0;
            }

            return Convert.ToInt32(XpToLevelUp[level - 1]);
        }

        /// <summary>
        /// The array is fetched from the JSON on every access, not cached.
        /// </summary>
        JsonArray XpToLevelUp => data.Get<JsonArray>("xpToLevelUp");
    }

    public class TierConfig
    {
        readonly RankConfig[] ranks;

        public TierConfig(JsonObject data)
        {
            var ranksData = data.Get<JsonArray>("ranks");
            ranks = ranksData.Select(rankData => new RankConfig(rankData as JsonObject)).ToArray();
        }

        public int MaxRank => ranks.Length;

        public RankConfig Rank(int rank)
        {
            return ranks[rank - 1];
        }
    }

    public class UpgradeConfig
    {
        readonly TierConfig[] tiers;

        public UpgradeConfig(JsonObject data)
        {
            var tiersRawData = data.Get<JsonArray>("tiers");
            tiers = tiersRawData.Select(tierData => new TierConfig(tierData as JsonObject)).ToArray();
        }

        TierConfig Tier(int tier)
        {
            return tiers[tier - 1];
        }

        public int MaxLevelBits(KartQuality quality)
        {
            return Rank(quality).LevelBits(quality.Level);
        }

        public int MaxLevel(KartQuality quality)
        {
            return Rank(quality).MaxLevel;
        }

        public int MaxRank(KartQuality quality)
        {
            return Tier(quality.Tier).MaxRank;
        }

        public int MaxTier()
        {
            return tiers.Length;
        }

        public RankConfig Rank(KartQuality quality)
        {
            return Tier(quality.Tier).Rank(quality.Rank);
        }

        int MinCC => 50;
        public int MaxCC => 350;

        public KartQuality MaxQualityByTier(int tier)
        {
            // An out-of-range tier is clamped into 1 to the tier count, so 0 gives tier 1.
            tier = Mathf.Clamp(tier, 1, tiers.Length);
            return new KartQuality(tier, Tier(tier).MaxRank, Tier(tier).Rank(Tier(tier).MaxRank).MaxLevel, 0);
        }

        public KartQuality MinQualityByTier(int tier)
        {
            tier = Mathf.Clamp(tier, 1, tiers.Length);
            return new KartQuality(tier, 1, 1, 0);
        }

        public KartQuality MaxQuality()
        {
            return MaxQualityByTier(tiers.Length);
        }

        public KartQuality MinQuality()
        {
            return MinQualityByTier(1);
        }

        public int CC(KartQuality quality)
        {
            float gainFactor = CalculateTotalGain(quality);
            // The lowest quality (tier 1, rank 1, level 1) has a gain of exactly 1, the lower gain
            // bound passed here.
            return Mathf.FloorToInt(MathUtils.NormalizeFromRange(MinCC, MaxCC, 1f, 7f, gainFactor));
        }

        public KartQuality EvaluateKartQualityByCC(int cc)
        {
            var possibleQualities = new List<KartQuality>();
            for (int tier = 1; tier <= tiers.Length; tier++)
            {
                // Only tiers whose CC span, from lowest to highest quality, contains the target
                // are searched level by level.
                if (CC(MaxQualityByTier(tier)) >= cc && CC(MinQualityByTier(tier)) <= cc)
                {
                    for (int rank = 1; rank <= Tier(tier).MaxRank; rank++)
                    {
                        for (int level = 1; level <= Tier(tier).Rank(rank).MaxLevel; level++)
                        {
                            var calculatedCC = CC(new KartQuality(tier, rank, level, 0));
                            // Any quality within 1 CC of the target counts, for example 199 to 201
                            // for a target of 200.
                            if (cc - 1 <= calculatedCC && calculatedCC <= cc + 1)
                            {
                                possibleQualities.Add(new KartQuality(tier, rank, level, 0));
                            }
                        }
                    }
                }
            }

            if (possibleQualities.Count > 0)
            {
                // Random.Range with int bounds excludes the upper bound, so every match can be
                // chosen.
                return possibleQualities[UnityEngine.Random.Range(0, possibleQualities.Count)];
            }

            // When nothing matches, the lowest quality is returned.
            return new KartQuality(1, 1, 1, 0);
        }

        static float GainBase(int tier)
        {
            // Tier 1 starts at 1, and each higher tier adds 0.5, so tier 3 gives 2.
            return 1f + (0.5f * (tier - 1));
        }

        public float CalculateTotalGain(KartQuality quality)
        {
            var gain = GainBase(quality.Tier);

            // Walks from the current rank down to rank 1. The current rank counts Level - 1
            // levels, and each lower rank counts its full MaxLevel - 1. Example: tier 2 gives base
            // 1.5, rank 2 is at level 3 with 0.03, and rank 1 has max level 5 with 0.02. That
            // gives 1.5 × 1.06 = 1.59, then × 1.08 ≈ 1.717.
            for (int i = quality.Rank; i > 0; i--)
            {
                RankConfig rankConfig = Rank(new KartQuality(quality.Tier, i, 1, 0));
                var maxLevel = rankConfig.MaxLevel;
                var currentLevel = (i == quality.Rank) ? quality.Level - 1 : maxLevel - 1;
                var rankGainPercentage = rankConfig.GainPercentage();
                gain = gain * (1 + (currentLevel * rankGainPercentage));
            }

            return gain;
        }
    }
}
