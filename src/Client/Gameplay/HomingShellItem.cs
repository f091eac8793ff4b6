/*
 * Homing shell that follows the track's waypoint chain from the owner's current waypoint. It
 * switches to steering straight at its target once the target is within one waypoint ahead. It
 * expires on hitting an obstacle or after a full lap without impact. Kart, item and ground-loss
 * reactions are left to subclasses, and the versions here ignore them.
 */
using UnityEngine;

namespace BRIBEVEL.Kart.Client.Gameplay
{
    public class HomingShellItem : ShellItem
    {
        private Waypoint initialWaypoint;
        private Waypoint currentWaypoint;
        /// <summary>
        /// Once set, the shell keeps chasing the target directly instead of following waypoints.
        /// </summary>
        private bool focusedOnTarget;

        protected override void SetupShell(Transform parent, KartItem targetKart)
        {
            initialWaypoint = Owner.GameplayKart.WayPointHandler.CurrentWaypoint;
            currentWaypoint = initialWaypoint;
            base.SetupShell(parent, targetKart);
            if (targetKart)
            {
                // Flags the target kart; ShellItem.ExpireImpl clears the flag.
                targetKart.GameplayKart.SetTargeted(true, ItemData);
            }
            else
            {
                focusedOnTarget = false;
                Target = null;
            }
        }

        private void FixedUpdate()
        {
            if (State == ItemState.Used)
            {
                Vector3 newForward;
                // Number of waypoints the target is ahead of the shell, wrapping past the lap end:
                // with 50 waypoints, the shell at 48 and the target at 2 give 2 - 48 + 50 = 4. No
                // target yields int.MaxValue, so the shell keeps following waypoints.
                var waypointDiff = Target
                    ? (Target.GameplayKart.WayPointHandler.CurrentWaypoint.Sequence - currentWaypoint.Sequence +
                       (Target.GameplayKart.WayPointHandler.CurrentWaypoint.Sequence <
                        currentWaypoint.Sequence
                           ? Target.GameplayKart.WayPointHandler.NumberOfWaypoints
                           : 0))
                    : int.MaxValue;

                if (!focusedOnTarget && (Target == null || waypointDiff > 1))
                {
                    newForward = currentWaypoint.Position - transform.position;
                }
                else
                {
                    focusedOnTarget = true;
                    newForward = Target.transform.position - transform.position;
                }

                // With no ground normal, aims at the waypoint after the current one instead.
                if (FloatMovement.GroundNormal != Vector3.zero)
                    transform.forward = Vector3.ProjectOnPlane(newForward, FloatMovement.GroundNormal);
                else
                    transform.forward = currentWaypoint.Next[0].Position - transform.position;

                transform.position += transform.forward.normalized * impulseMultiplier * Time.fixedDeltaTime;

                // Within 10 units the next waypoint becomes current. Coming back to the starting
                // waypoint's sequence means a full lap, which expires the shell.
                if (Vector3.Distance(transform.position, currentWaypoint.Position) < 10)
                {
                    currentWaypoint = currentWaypoint.Next[0];
                    if (currentWaypoint.Sequence == initialWaypoint.Sequence) Expire();
                }
            }

            LateFixedUpdate();
        }

        protected override void OnItemCollision(BaseItem itemHit)
        {
        }

        protected override void OnKartCollision(KartItem kartHit)
        {
        }

        protected override void OnGroundNotFound()
        {
        }

        protected override void OnObstacleFound(Vector3 hitNormal)
        {
            Expire();
        }
    }
}
