using System;
using BRIBEVEL.Kart.Utils;
using UnityEngine;

namespace BRIBEVEL.Kart.Client.Gameplay
{
    /// <summary>
    /// A kart's progress along the track's WaypointsContainer, moved on by the waypoint triggers
    /// through UpdateWaypointTo; RaceController ranks by it and counts the laps in it.
    /// </summary>
    public class KartWaypointHandler : MonoBehaviour, IWaypointHandler
    {
        /// <summary>
        /// The length of the waypoint segments behind LastWaypoint.
        /// </summary>
        private float passedDistance;

        public event Action<Waypoint> ChangedWaypoint;

        public WaypointsContainer Container { get; private set; }
        public Waypoint LastWaypoint { get; private set; }
        public Waypoint CurrentWaypoint { get; private set; }
        public float PositionDistance { get; private set; }
        public int TraveledWaypoints { get; private set; }
        public int NumberOfWaypoints => Container.WaypointsCount;
        public int Laps { get; set; }

        /// <summary>
        /// Along the waypoints since the start, the laps included.
        /// </summary>
        public int TraveledDistance =>
            (int)(passedDistance + Vector3.Distance(LastWaypoint.Position, CurrentWaypoint.Position) - PositionDistance);

        /// <summary>
        /// Outside the edges it snaps to the nearer edge's value.
        /// </summary>
        public float DistanceToCenterOfTrack
        {
            get
            {
                Vector3 left = LastWaypoint.LeftPosition;
                Vector3 right = LastWaypoint.RightPosition;
                Vector3 onLine = GeometryUtils.GetPositionOnSegment(left, right, transform.position);
                float width = Vector3.Distance(left, right);
                float toLeft = Vector3.Distance(left, onLine);
                float toRight = Vector3.Distance(right, onLine);

                if (toLeft > width || toRight > width)
                {
                    return toLeft < toRight ? 0f : 1f;
                }

                return toLeft / width;
            }
        }

        /// <summary>
        /// The kart heads for the first waypoint, coming from the last one as at the end of a lap.
        /// </summary>
        public void Setup(WaypointsContainer wpContainer)
        {
            Container = wpContainer;
            CurrentWaypoint = wpContainer.FirstWaypoint;
            LastWaypoint = wpContainer.Waypoints[wpContainer.WaypointsCount - 1];
        }

        /// <summary>
        /// Only the waypoint the kart heads for, or another branch out of the last one, moves it on;
        /// meeting a waypoint it has passed (driving back, or put back after a fall) changes nothing.
        /// </summary>
        public void UpdateWaypointTo(Waypoint wp)
        {
            if (wp != CurrentWaypoint && !LastWaypoint.Next.Contains(wp))
            {
                return;
            }

            passedDistance += Vector3.Distance(LastWaypoint.Position, wp.Position);
            TraveledWaypoints++;
            LastWaypoint = wp;
            CurrentWaypoint = wp.Next[0];
            ChangedWaypoint?.Invoke(CurrentWaypoint);
        }

        private void Update()
        {
            PositionDistance = GeometryUtils.ProjectionDistance(LastWaypoint.Position, CurrentWaypoint.Position, transform.position);
        }
    }
}
