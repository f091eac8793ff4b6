/*
 * Holds a kart's gameplay counters and totals in a serializable plain class, so Unity can show and
 * save it as a field. KartMetricsBehaviour attaches one such instance to a GameObject.
 */
using UnityEngine;
using System;

namespace BRIBEVEL.Kart.Client.Gameplay
{
    [Serializable]
    public class KartGameplayMetrics
    {
        public float DistanceTraveled;
        public float AngleTraveled;
        public float HelperAngle;
        public float HelperSteering;
        public float StartTurboLevel;
        public int WallHits;
        public int WallHitsWhileDrifting;
        public int ItemBoxesCaught;
        public int ItemsUsed;
        public int CoinsCaught;
        public int DriftsInitialized;
        public int Drift1Used;
        public int Drift2Used;
        public int Drift3Used;
        public int VacuumCaught;
        public float TimeBraking;

    }

    public class KartMetricsBehaviour : MonoBehaviour
    {
        public KartGameplayMetrics Gameplay;
    }
}
