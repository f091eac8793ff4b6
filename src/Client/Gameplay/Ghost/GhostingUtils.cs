using UnityEngine;
using System.Collections.Generic;
using BRIBEVEL.Kart.Client.Gameplay;

namespace BRIBEVEL.Kart.Client.Gameplay.Ghost
{
    public static class GhostingUtils
    {

        public static Waypoint[] GhostSaveToWayPoints(KartGhostSave save, Transform parent)
        {
            List<Waypoint> wps = new List<Waypoint>();

            foreach(var ghostingWaypoint in save.Waypoints)
            {
                //Create new object :P My naming will serialize others.
                GameObject go = new GameObject();
                // Names come from the running count, so the objects are Waypoint0, Waypoint1 and
                // so on.
                go.name = string.Format("Waypoint{0}", wps.Count);
                go.transform.SetParent(parent);

                //Create the waypoint and position it.
                Waypoint wp = go.AddComponent<Waypoint>();
                wp.transform.position = ghostingWaypoint.Pos;
                wp.Normal = ghostingWaypoint.Normal;

                // The first waypoint keeps the default Sequence of 0 and has no Previous.
                if(wps.Count > 0)
                {
                    var lastWaypoint = wps[wps.Count - 1];

                    //assing sequence to the waypoints.
                    wp.Sequence = wps.Count;

                    //Next and previous.
                    wp.Previous = new List<Waypoint>() { lastWaypoint };
                    // Each waypoint is linked only to its neighbours, forming a single unbranched
                    // chain.
                    lastWaypoint.Next = new List<Waypoint>() { wp };
                }

                //Move to the the waypoints.
                wps.Add(wp);
            }

            return wps.ToArray();
        }

        /// <summary>
        /// This function evaluates if we've passed a waypoint. It is intended not only for racing game objects but
        /// for cars waypoints but also for ghosting waypoints
        /// </summary>
        /// <param name="carPos">The position of the vehicle</param>
        /// <param name="goingFromPos">The position of the waypoint we are coming from</param>
        /// <param name="goingToPos">The position of the waypoint</param>
        /// <returns></returns>
		public static bool HasPassedWaypoint(Vector3 carPos, Vector3 goingFromPos, Vector3 goingToPos)
        {
            var hasPassedWaypoint = false;
            Vector3 localRefPos = carPos - goingFromPos;
            Vector3 localDestPos = goingToPos - goingFromPos;

            // Two waypoints at the same spot count as passed, which also avoids dividing by zero
            // below.
            if (localDestPos.magnitude == 0.0f) { return true; }

            // Projects the car onto the segment; a ratio above 1 means it is beyond goingTo. From
            // (0,0,0) to (10,0,0), a car at x=12 gives 1.2.
            if (Vector3.Dot(localRefPos, localDestPos) / Vector3.Dot(localDestPos, localDestPos) > 1.0f)
            {
                hasPassedWaypoint = true;
            }
            return hasPassedWaypoint;
        }

        public static float SteerDirection(Transform carTrans, Vector3 steerPosition, Vector3 waypointPos)
        {
            Vector3 relativeVector = waypointPos - steerPosition;
            // Returns 1 when the target is to the car's right and -1 otherwise, including exactly
            // ahead.
            return ((Vector3.Dot(carTrans.right, relativeVector) > 0 ? 1.0f : -1.0f));
        }

        public static float GetCrossTrackError(Vector3 carPos, Vector3 goingFromPos, Vector3 goingToPos)
        {
            // https://stackoverflow.com/a/6853926
            Vector3 localRefPos = carPos - goingFromPos;
            Vector3 localDestPos = goingToPos - goingFromPos;

            // Two waypoints at the same spot give no line, so use the distance to that spot.
            if (localDestPos.sqrMagnitude == 0.0f) { return localRefPos.magnitude; }

            // Same projection ratio as HasPassedWaypoint; t is not clamped, so the line is treated
            // as infinite past both ends.
            float t = (Vector3.Dot(localRefPos, localDestPos) / Vector3.Dot(localDestPos, localDestPos));

            Vector3 projection = goingFromPos + (t * localDestPos);
            Vector3 diffVector = projection - carPos;
            // Distance from the car to that line; from (0,0,0) to (10,0,0), a car at (5,0,3) gives
            // 3.
            return diffVector.magnitude;
        }

    }
}
