/*
 * Serializable record of a ghost run, holding the recorded waypoints plus the track name and
 * player id, which the save handlers convert to and from JSON.
 */
using System;
using UnityEngine;

namespace BRIBEVEL.Kart.Client.Gameplay.Ghost
{
    [Serializable]
    public struct KartGhostSave
    {
        public GhostingWaypoint[] Waypoints;
        public string             TrackName;
        public string             PlayerId;

        public KartGhostSave(GhostingWaypoint[] wps, string track, string pId)
        {
            Waypoints = wps;
            TrackName = track;
            PlayerId  = pId;
        }
    }
}
