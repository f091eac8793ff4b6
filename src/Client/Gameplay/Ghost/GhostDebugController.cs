/*
 * Turns a stored ghost save into a linked chain of Waypoint objects and makes a kart follow it
 * through a GhostInputHandler. It also offers editor context-menu commands that move a placeholder
 * object back and forth through the saved points. SetupKart reads ghostSave, and the menu commands
 * share prev, current, next and currentIndex.
 */
using System.Linq;
using BRIBEVEL.Kart.Client.Gameplay;
using UnityEngine;

namespace BRIBEVEL.Kart.Client.Gameplay.Ghost
{
    public class GhostDebugController : MonoBehaviour
    {
        [SerializeField] private TextAsset jsonAsset;
        [SerializeField, HideInInspector] private KartGhostSave ghostSave;
        [SerializeField] private GameObject ghostPlaceHolder;


        public float error;
        public float prevError;

        private Waypoint[] waypoints;
        private GhostingWaypoint prev;
        private GhostingWaypoint current;
        private GhostingWaypoint next;
        private Ray debugDirectionKart;
        private Ray debugDirectionWaypoint;

        private int currentIndex;

        public void SetupKart(GameObject kart)
        {
            var container = new GameObject("Container");
            var wayPoints = GhostingUtils.GhostSaveToWayPoints(ghostSave, container.transform);
            // The container stays inactive while WaypointsContainer is added, so its Awake, which
            // reads Waypoints.Last(), runs only once the list has been assigned and the container
            // is activated.
            container.gameObject.SetActive(false);
            var waypointsContainer = container.AddComponent<WaypointsContainer>();
            waypointsContainer.Waypoints = wayPoints.ToList();
            container.gameObject.SetActive(true);

            kart.gameObject.SetActive(false);
            // The kart is placed on the first saved point while inactive, so it starts from where
            // the recording began.
            kart.transform.position = ghostSave.Waypoints[0].Pos;
            kart.gameObject.SetActive(true);

            var ghostInputHandler = kart.AddComponent<GhostInputHandler>();
            ghostInputHandler.SetupWaypointsToFollow(waypointsContainer, ghostSave.Waypoints);
        }

        [ContextMenu("Reset")]
        void Reset()
        {
            // Needs at least two saved points, since index 1 is read.
            prev = ghostSave.Waypoints[0];
            current = ghostSave.Waypoints[0];
            next = ghostSave.Waypoints[1];
            ghostPlaceHolder.transform.position = current.Pos;
        }

        [ContextMenu("Move to next")]
        void SelectNext()
        {
            prev = current;
            // Stays on the last point at the end, and there next falls back to current; for
            // example, with 3 points and index 2, current and next are both point 2.
            if(currentIndex+1 < ghostSave.Waypoints.Length)
            {
                current = ghostSave.Waypoints[++currentIndex];
            }
            if (currentIndex + 1 < ghostSave.Waypoints.Length)
            {
                next = ghostSave.Waypoints[currentIndex + 1];
            }
            else
            {
                next = current;
            }
            ghostPlaceHolder.transform.position = current.Pos;
        }

        [ContextMenu("Select Prev")]
        void SelectPrev()
        {
            next = current;
            // The index stops at 0 rather than going negative.
            if (currentIndex - 1 >= 0)
            {
                current = ghostSave.Waypoints[--currentIndex];
            }
            if (currentIndex - 1 >= 0)
            {
                next = ghostSave.Waypoints[currentIndex - 1];
            }
            else
            {
                next = current;
            }
            ghostPlaceHolder.transform.position = current.Pos;
        }
    }
}
