/*
 * Represents a player kart and the quality data used to compare karts. KartQuality holds the
 * mutable tier, rank, level and level-bit numbers. Kart exposes these through read-only shortcuts
 * alongside limits and stats that KartFactory fills in. Cloning copies the quality, so the copy
 * can change without touching the source kart.
 */
using System;
using BRIBEVEL.Kart.Utils;
using UnityEngine;

namespace BRIBEVEL.Kart.Client.Metagame {
  /// <summary>
  /// This object helps compare kart instances.
  /// </summary>
  [Serializable]
  public class KartQuality {
    public int Tier;
    public int Rank;
    public int Level;
    public int LevelBits;

    public KartQuality(int tier, int rank, int level, int bits) {
      this.Tier = tier;
      this.Rank = rank;
      this.Level = level;
      this.LevelBits = bits;
    }

    public KartQuality Clone() {
      return new KartQuality(Tier, Rank, Level, LevelBits);
    }

    /// <summary>
    /// Compares tier first, then rank, then level. LevelBits is ignored and ties return false: for
    /// example, tier 2 rank 1 beats tier 1 rank 5.
    /// </summary>
    public static bool BetterThan(KartQuality lhs, KartQuality rhs) {
      if (lhs.Tier != rhs.Tier) {
        return lhs.Tier > rhs.Tier;
      }
      if (lhs.Rank != rhs.Rank) {
        return lhs.Rank > rhs.Rank;
      }
      return lhs.Level > rhs.Level;
    }
  }

  /// <summary>
  /// A custom player vehicle.
  /// </summary>
  public class Kart {
    public string Id { get; }
    public KartAssetData AssetData { get; }
    public KartQuality Quality { get; }
    public DateTime Cooldown { get; private set; }
    public int MaxLevel { get; set; }
    public int MaxRank { get; set; }
    public int TargetLevelBits { get; set; }
    public int CC { get; set; }
    public int MaxCC { get; set; }
    public bool IsOnCooldown {
      get { return Cooldown >= AppDateTime.UtcNow; }
      // Any assignment, true or false, puts the cooldown end two hours after the current app time.
      set { Cooldown = AppDateTime.UtcNow.Add(TimeSpan.FromHours(2)); }
    }
    public KartPhysicsAttributes PhysicsAttributes { get; set; }

    public int LevelBits { get { return Quality.LevelBits; } }
    public int Level { get { return Quality.Level; } }
    public int Rank { get { return Quality.Rank; } }
    public int Tier { get { return Quality.Tier; } }
    public bool ReachedMaxLevel { get { return Level >= MaxLevel; } }
    public bool ReachedMaxRank { get { return Rank >= MaxRank; } }
    /// <summary>
    /// Asset id plus tier: for example, tier 3 gives the suffix _T3.
    /// </summary>
    public string KeyT { get { return $"{AssetData.Id}_T{Tier}"; } }

    public Kart(string id, KartAssetData assetData, KartQuality quality, DateTime cooldown) {
      this.Id = id;
      this.AssetData = assetData;
      this.Quality = quality;
      this.Cooldown = cooldown;
    }

    public Kart Clone() {
      return CloneKartWithQuality(Quality.Clone());
    }

    public Kart CloneKartWithQuality(KartQuality quality) {
      // Clones the passed quality again, so the caller keeps its own copy. PhysicsAttributes must
      // be set because it is cloned too.
      return new Kart(Id, AssetData, quality.Clone(), Cooldown) {
        MaxLevel = MaxLevel, MaxRank = MaxRank, TargetLevelBits = TargetLevelBits,
        CC = CC, MaxCC = MaxCC, PhysicsAttributes = PhysicsAttributes.Clone(),
      };
    }
  }
}
