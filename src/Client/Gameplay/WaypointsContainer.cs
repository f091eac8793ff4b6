using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BRIBEVEL.Kart.Client.Gameplay
{
    /// <summary>
    /// Component responsible for holding and managing a waypoint prefab list.
    /// </summary>
    public class WaypointsContainer : MonoBehaviour
    {
        /// <summary>
        /// Waypoints list.
        /// </summary>
        public List<Waypoint> Waypoints = new List<Waypoint>();
        public int WaypointsCount { get; private set; }
        /// <summary>
        /// Throws if no waypoint has Sequence 0.
        /// </summary>
        public Waypoint FirstWaypoint { get { return Waypoints.First(w => w.Sequence == 0); } }

        /// <summary>
        /// Component initialization.
        /// </summary>
        void Awake() 
        {
            // Assumes the list is ordered by Sequence with the highest last; an empty list throws
            // here.
            WaypointsCount = Waypoints.Last().Sequence + 1;
        }
    }
}
