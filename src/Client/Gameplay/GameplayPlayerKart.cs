/*
 * Race-time copy of a metagame kart's quality and assets, plus a top-speed variation that starts
 * at 0 and is added in GameplayAssetsFactory.CreateKart.
 */
using System;
using BRIBEVEL.Kart.Client.Metagame;
using UnityEngine;

namespace BRIBEVEL.Kart.Client.Gameplay
{
    [Serializable]
    public class GameplayPlayerKart
    {
        public KartQuality Quality;
        public float TopSpeedManualVariation;
        public KartAssetData KartAssetData;

        public GameplayPlayerKart(Metagame.Kart kart)
        {
            Quality = kart.Quality.Clone();
            TopSpeedManualVariation = 0;
            KartAssetData = kart.AssetData;
        }
    }
}
