/*
 * Tracks a kart's progress along a waypoint container during ghost playback. Setup places the kart
 * on the segment from the container's last waypoint to its first. Each frame, Update advances to
 * the next waypoint once the projected distance drops below 20 and raises ChangedWaypoint.
 */
#region

using System;
using BRIBEVEL.Kart.Utils;
using UnityEngine;

#endregion

namespace BRIBEVEL.Kart.Client.Gameplay.Ghost
{
    public class GhostWaypointHandler : MonoBehaviour, IWaypointHandler
    {
        
        public Waypoint LastWaypoint { get; set; }
        public Waypoint CurrentWaypoint { get; set; }

        /// <summary>
        /// Lateral position across the previous waypoint's left-right edge, from 0 at the left to 1
        /// at the right; for example, 3 units from the left on a 10-unit width gives 0.3. Positions
        /// more than half the width from the midpoint snap to whichever edge is nearer.
        /// </summary>
        public float DistanceToCenterOfTrack
        {
            get
            {
                Vector3 trackSegment = LastWaypoint.RightPosition - LastWaypoint.LeftPosition;
                Vector3 carPosition = GeometryUtils.GetPositionOnSegment(
                    LastWaypoint.LeftPosition,
                    LastWaypoint.RightPosition,
                    transform.position);
                float widthTrack = Vector3.Distance(LastWaypoint.LeftPosition, LastWaypoint.RightPosition);
                float distanceToLeft = Vector3.Distance(LastWaypoint.LeftPosition, carPosition);
                float distanceToRight = Vector3.Distance(LastWaypoint.RightPosition, carPosition);

                if (Vector3.Distance(LastWaypoint.LeftPosition + trackSegment.normalized * widthTrack / 2, carPosition) > widthTrack / 2)
                {
                    return (distanceToLeft < distanceToRight) ? 0.0f : 1.0f;
                }

                return distanceToLeft / widthTrack;
            }
        }

        public float PositionDistance { get; private set; }
        public int TraveledDistance { get; }
        public int TraveledWaypoints { get; }
        public float DistanceToNextWaypoint { get; private set; }
        public int NumberOfWaypoints { get; }
        public int Laps { get; set; }

        public event Action<Waypoint> ChangedWaypoint;

        public WaypointsContainer Container {get;}
        
        WaypointsContainer container;
        private const float MinDistanceThreshold = 20f;

        public void Setup(WaypointsContainer wpContainer)
        {
            container = wpContainer;

            // First Waypoint is always the one we will move towards in the beginning.
            CurrentWaypoint = wpContainer.FirstWaypoint;
            // Starting from the final waypoint makes the first segment run from the end of the lap
            // to its start.
            LastWaypoint = wpContainer.Waypoints[wpContainer.WaypointsCount - 1];
        }

        public void UpdateWaypointTo(Waypoint wp)
        {
           
        }
        

        // For debugging, we will make the waypoints go the next always. It should be already made somewhere else, but better safe than sorry.
        private void Update ()
        {
            DistanceToNextWaypoint = GeometryUtils.ProjectionDistance(
                LastWaypoint.Position,
                CurrentWaypoint.Position,
                transform.position);
                    
            PositionDistance = DistanceToNextWaypoint;
            
            if (DistanceToNextWaypoint >= MinDistanceThreshold)
                return;

            // Requires every waypoint to have a successor; ChangedWaypoint fires once per advance,
            // which is at most once per frame.
            Waypoint nextWP = CurrentWaypoint.Next[0];
            LastWaypoint = CurrentWaypoint;
            CurrentWaypoint = nextWP;
            ChangedWaypoint?.Invoke(CurrentWaypoint);
        }
        
    }
}
