/*
 * Builds Kart objects from server kart instances or from a kart key, and applies rank and level
 * upgrades to existing karts. Every path ends in SetInferredData, which derives the limits, CC,
 * level-bit target and physics from the kart's quality. It must run again after each quality
 * change.
 */
using System;
using UnityEngine;

namespace BRIBEVEL.Kart.Client.Metagame {
  public class KartFactory {
    private readonly AssetsConfig assetsConfig;
    private readonly UpgradeConfig upgradeConfig;
    private readonly KartConfig kartConfig;

    public KartFactory(
        AssetsConfig assetsConfig,
        UpgradeConfig upgradeConfig,
        KartConfig kartConfig) {
      this.assetsConfig = assetsConfig;
      this.upgradeConfig = upgradeConfig;
      this.kartConfig = kartConfig;
    }

    public Kart Create(Protos.KartInstance kartInstance) {
      string kartKey = kartConfig.FindKartKeyFromPartId(kartInstance.Character.PartId);
      DateTime cooldown = kartInstance.Character.Cooldown.ToDateTime();
      KartAssetData assetData = assetsConfig.KartAssets.GetById(kartKey);
      // Tier comes from the kart's asset data, not from the server instance, and the instance's Xp
      // becomes the level bits.
      KartQuality quality = new KartQuality(assetData.Tier,
        kartInstance.Character.Rank,
        kartInstance.Character.Level,
        kartInstance.Character.Xp);
      Kart kart = new Kart(kartInstance.Id, assetData, quality, cooldown);
      SetInferredData(kart);
      return kart;
    }

    public Kart Create(string kartKey) {
      if (string.IsNullOrEmpty(kartKey)) {
        return null;
      }
      KartAssetData assetData = assetsConfig.KartAssets.GetById(kartKey);
      KartQuality quality = new KartQuality(assetData.Tier, 1, 1, 0);
      // The id is the asset name plus a random digit from 0 to 8, because the int overload of
      // Random.Range excludes its max.
      Kart kart = new Kart($"uuid{assetData.Name}{UnityEngine.Random.Range(0, 9)}", assetData, quality, DateTime.Now);
      SetInferredData(kart);
      return kart;
    }

    public Kart CreateRandomKart() {
      return CreateRandomKartFromTiers(new int[] { 1, 2, 3, 4, 5, 6 });
    }

    public Kart CreateRandomKartFromTiers(int[] tiers) {
      return Create(kartConfig.GetRandomKartId(tiers));
    }

    public void UpgradeRank(Kart kart) {
      // A rank-up starts the new rank at level 1 with no bits.
      kart.Quality.LevelBits = 0;
      kart.Quality.Level = 1;
      kart.Quality.Rank++;
      SetInferredData(kart);
    }

    public void UpgradeLevel(Kart kart, int levelBits) {
      kart.Quality.LevelBits += levelBits;
      // Surplus bits carry across levels. For example, with a target of 100, holding 80 and adding
      // 150 levels up with 130 left, which is then checked against the new level's target. At max
      // level, the leftover bits stay.
      while (kart.Quality.LevelBits >= kart.TargetLevelBits && !kart.ReachedMaxLevel) {
        kart.Quality.LevelBits -= kart.TargetLevelBits;
        kart.Quality.Level++;
        kart.TargetLevelBits = upgradeConfig.MaxLevelBits(kart.Quality);
      }
      SetInferredData(kart);
    }

    private void SetInferredData(Kart kart) {
      kart.MaxRank = upgradeConfig.MaxRank(kart.Quality);
      kart.MaxLevel = upgradeConfig.MaxLevel(kart.Quality);
      kart.CC = upgradeConfig.CC(kart.Quality);
      kart.MaxCC = upgradeConfig.MaxCC;
      kart.TargetLevelBits = upgradeConfig.MaxLevelBits(kart.Quality);
      kart.PhysicsAttributes = KartPhysicsAttributes.Apply(
        upgradeConfig,
        assetsConfig.BaseConfig,
        kart.AssetData.PhysicsAttributes,
        kart.Quality);
    }
  }
}
