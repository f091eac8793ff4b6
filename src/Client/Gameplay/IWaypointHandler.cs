using System;

namespace BRIBEVEL.Kart.Client.Gameplay
{
    /// <summary>
    /// A kart's progress along the track's waypoints: CurrentWaypoint is the one it heads for and
    /// LastWaypoint the one it passed before.
    /// </summary>
    public interface IWaypointHandler
    {
        event Action<Waypoint> ChangedWaypoint;

        WaypointsContainer Container { get; }

        Waypoint LastWaypoint { get; }

        Waypoint CurrentWaypoint { get; }

        /// <summary>
        /// Across the track at the last waypoint, from 0 at its left edge to 1 at its right.
        /// </summary>
        float DistanceToCenterOfTrack { get; }

        /// <summary>
        /// How far the kart still has to go to CurrentWaypoint.
        /// </summary>
        float PositionDistance { get; }

        int TraveledDistance { get; }

        int TraveledWaypoints { get; }

        int NumberOfWaypoints { get; }

        int Laps { get; set; }

        void Setup(WaypointsContainer wpContainer);

        void UpdateWaypointTo(Waypoint wp);
    }
}
