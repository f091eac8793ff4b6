using UnityEngine;

namespace BRIBEVEL.Kart.Client.Gameplay.Ghost
{
    /// <summary>
    /// Data that our game keeps track of when driving. This data is all we need to replay a race
    /// </summary>
    [System.Serializable]
    public struct GhostingWaypoint
    {
        /// <summary>
        /// Where the kart is right now
        /// </summary>
        public Vector3 Pos;

        /// <summary>
        /// The normal vector of the ground under the wheels.
        /// </summary>
        public Vector3 Normal;

        /// <summary>
        /// How much current drift.
        /// </summary>
        public float Drift;

        /// <summary>
        /// How much we've turned the steering wheel
        /// Note that this value is normalized to (0,1), so
        /// the values are scaled acording to the maximum steering whell turn of a kart,
        /// therefore a kart that can steer wheels more than some other kart would preserve
        /// the steer between -1 and 1.
        /// </summary>
        public float Steering;

        /// <summary>
        /// Argument order differs from field order: normal comes last.
        /// </summary>
        public GhostingWaypoint(Vector3 pos, float drift, float steering, Vector3 normal)
        {
            Pos = pos;
            Drift = drift;
            Steering = steering;
            Normal = normal;
        }
    }
}
