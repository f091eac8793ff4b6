using System.Collections.Generic;
using UnityEngine;

namespace BRIBEVEL.Kart.Client.Gameplay
{
    /// <summary>
    /// Component responsible for the track waypoint.
    /// Create a prefab (with Waypoint and Collider components) in your level and link it to the track's WaypointsContainer.
    /// </summary>
    public class Waypoint : MonoBehaviour
    {
        /// <summary>
        /// Sequence of the waypoint, current position in waypoint container list.
        /// </summary>
        [HideInInspector]
        public int Sequence = 0;

        /// <summary>
        /// Route following order.
        /// </summary>
        [HideInInspector]
        public int Route = 0;

        /// <summary>
        /// Left waypoint transform to use for calculating waypoint normals
        /// </summary>
        [HideInInspector]
        public Transform Left;

        /// <summary>
        /// Right waypoint transform to use for calculating waypoint normals
        /// </summary>
        [HideInInspector]
        public Transform Right;

        /// <summary>
        /// Current AI waypoint normal.
        /// It is used for rotating the kart.
        /// </summary>
        [HideInInspector]
        public Vector3 Normal;


        /// <summary>
        /// Waypoint position
        /// </summary>
        public Vector3 Position
        {
            // Reads the live transform, so moving the waypoint object moves its position.
            get { return transform.position;  }
        }

        /// <summary>
        /// Waypoint left side position
        /// </summary>
        public Vector3 LeftPosition
        {
            get
            {
                // Without a Left transform the left edge collapses onto the centre.
                if(Left != null)
                {
                    return Left.transform.position;
                }
                else
                {
                    return Position;
                }
            }
        }

        /// <summary>
        /// Waypoint right side position
        /// </summary>
        public Vector3 RightPosition
        {
            get
            {
                // Without a Right transform the right edge collapses onto the centre.
                if (Right != null)
                {
                    return Right.transform.position;
                }
                else
                {
                    return Position;
                }
            }
        }

        /// <summary>
        /// Whether the AI should invert its orientation when following
        /// a trajectory delineated by this waypoint.
        /// </summary>
        [SerializeField] public bool InvertFollowMode;

        /// <summary>
        /// A list, so a track can branch into several next waypoints.
        /// </summary>
        public List<Waypoint> Next = new List<Waypoint>();      // Waypoint next to this one.
        /// <summary>
        /// A list, so several branches can merge into this waypoint.
        /// </summary>
        public List<Waypoint> Previous = new List<Waypoint>();  // Waypoint previous to this one.

        // Item chances
        [SerializeField] public ItemUsageChances ItemChances = null;

        [SerializeField] public bool IsAirborneWaypoint;      // Whether this waypoint represents the beggining of an airborne sequence

        [SerializeField] public bool ResetToPrevious = false; // Whether the kart shuld be reset to this waypoint's previous or not
        [SerializeField] public bool DriftRightArea;          // Whether the kart should drift or not.
        [SerializeField] public bool DriftLeftArea;           // Whether the kart should drift or not.

        /// <summary>
        /// Symbolizes that a kart has reached a waypoint.
        /// </summary>
        void OnTriggerEnter(Collider other)
        {
            // Only colliders tagged Kart count, and a parent of the kart must carry an
            // IWaypointHandler.
            if (other.gameObject.CompareTag("Kart"))
            {
                other.GetComponentInParent<IWaypointHandler>().UpdateWaypointTo(this);
            }
        }
    }

    // This class is used for tweaking the items the AIKarts will use when passing through this waypoint
    [System.Serializable]
    public class ItemUsageChances
    {
        /// <summary>
        /// All chances default to zero, so an unset field never triggers that item use.
        /// </summary>
        [SerializeField] public float LetBehind = 0;            // Chance of letting an item behind (dropping it and trying to hit another kart that gets chased)
        [SerializeField] public float ThrowForwardStraight = 0; // Chance of throwing an item when the kart is headed "straight" to the player    
        [SerializeField] public float ThrowForwardFollow = 0;   // Chance of throwing an item when the kart is not headed "straight" to the player (is following him)
        [SerializeField] public float Consumable = 0;           // Chance of using a consumable (also a projectile, but a "less dangerous" one)
        [SerializeField] public float Turbo = 0;                // Chance of using the turbo
    }
}
