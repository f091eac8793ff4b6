/*
 * Holds the spawn points; RaceFactory reads index position minus one.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BRIBEVEL.Kart.Client.Gameplay
{
    public class Track : MonoBehaviour
    {
        public List<Transform> SpawnPoints;
    }
}
