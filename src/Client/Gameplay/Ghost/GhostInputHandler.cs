/*
 * Drives a kart along a waypoint chain using recorded ghost data and predictive steering.
 * FixedUpdate is throttled to 15 ticks per real-time second, and each tick runs the stuck check,
 * then SetInput, then UpdateWaypoints. SetInput uses the recorded drift for the next waypoint.
 * Otherwise it picks a steer value by sampling candidate inputs, predicting the kart's arc for
 * each with GetCurvePredictions and scoring each arc against the upcoming waypoints with
 * CalculatePredictionError. The arc for the input finally sent is stored in predictionPoints and
 * becomes the path scored at the start of the next tick. SetupWaypointsToFollow must be called
 * before the first tick, because current, next and ghostWps are read on every tick.
 */
#region

using System;
using System.Collections.Generic;
using BRIBEVEL.Kart.Utils;
using UnityEngine;

#endregion

namespace BRIBEVEL.Kart.Client.Gameplay.Ghost
{
    public class GhostInputHandler : AIInputHandler
    {
        /// <summary>
        /// Ticks per second of real time; it also sets the drift controller's dt to 1/15 s.
        /// </summary>
        private float frameRateUpdate = 15;
        private float nextFrameTime;

        /// <summary>
        /// Recent normalized cross-track errors, added only in the PID fallback and cleared
        /// whenever the target waypoint advances.
        /// </summary>
        private List<float> listLastErrors = new List<float>();

        /// <summary>
        /// Gains for the cross-track PID; inspector edits take effect only after Awake or the
        /// Update PID menu rebuilds the controllers.
        /// </summary>
        public float p = 0.45f;
        public float i = 0.01f;
        public float d = 0.25f;

        public float driftP = 0.45f;
        public float driftI = 0.005f;
        public float driftD = 0.3f;

        private const int predictionStepCount = 3;
        private const int maxErrorsSize       = 6;

        /// <summary>
        /// Distance to the next waypoint within which the half-segment rule in UpdateWaypoints may
        /// advance it.
        /// </summary>
        private const float waypointDistanceThreshold = 10;

        private const int foreseeWaypointsCount = 4;

        /// <summary>
        /// errorThresholdVal bounds both PID outputs and the clamped cross-track error. tolerance
        /// and maxErrorThresholdval form the angle window, in degrees, that EvaluteNextWaypoints
        /// accepts. maxDistanceDamp is the distance at which the damp curve reaches zero.
        /// </summary>
        private const float errorThresholdVal    = 5f;
        private const float tolerance            = 5f;
        private const float maxErrorThresholdval = 50f;
        private const float maxDistanceDamp      = 200;

        private GhostingWaypoint[] ghostWps;
        private WaypointsContainer container; // The WP container we are running for.
        private Waypoint           next;      // the Waypoint we are heading to.
        private Waypoint           current;   // The Waypoint we are currently working towards.

        private PIDController pidController;
        private PIDController pidDriftController;

        private AnimationCurve dampCurve; // The Curve describing the Damping based on distance.

        /// <summary>
        /// Reused three-vertex buffer for CalculatePredictionError, so no array is allocated per
        /// triangle.
        /// </summary>
        private Vector3[] verticeArray      = new Vector3[3];
        /// <summary>
        /// Points predicted from the previous tick's chosen steering, one per prediction step;
        /// GetCurvePredictions writes into this array in place.
        /// </summary>
        private Vector3[] predictionPoints;

        /// <summary>
        /// Set when the recorded drift steer is applied on the tick the kart is in drift state, and
        /// cleared once the recorded drift returns to zero.
        /// </summary>
        private bool hasTriedDrift;


        private float averageSteering = 0;

        /// <summary>
        /// Steer chosen last tick; StepPrediction returns it unchanged when no sampled input
        /// matches or beats the current path error.
        /// </summary>
        private float currentInput;
        private float lastFrameError;


        private void Awake()
        {
            // Starting at the current time makes the first FixedUpdate run immediately.
            nextFrameTime = Time.realtimeSinceStartup;
            dampCurve     = GenerateDampCurve();
            // The steer PID uses the physics step as dt while the drift PID uses the 15 Hz tick,
            // so the same gain values scale differently in each.
            pidController =
                new PIDController(p, i, d, -errorThresholdVal, errorThresholdVal, Time.fixedDeltaTime, false);
            pidDriftController = new PIDController(driftP, driftI, driftD, -errorThresholdVal, errorThresholdVal,
                1f / frameRateUpdate, false);

            // Sized to predictionStepCount, which makes SetInput take its prediction branch rather
            // than the PID fallback.
            predictionPoints = new Vector3[predictionStepCount];
        }


        [ContextMenu("Update PID")]
        public void UpdatePid()
        {
            pidController =
                new PIDController(p, i, d, -errorThresholdVal, errorThresholdVal, Time.fixedDeltaTime, false);
            pidDriftController = new PIDController(driftP, driftI, driftD, -errorThresholdVal, errorThresholdVal,
                1f / frameRateUpdate, false);
        }

        public void SetupWaypointsToFollow(WaypointsContainer wpContainer, GhostingWaypoint[] gWps)
        {
            container = wpContainer;

            // First Waypoint is always the one we will move towards in the beginning.
            current = wpContainer.FirstWaypoint;
            // Requires the first waypoint to have at least one successor.
            next    = current.Next[0];
            ghostWps = gWps;
        }


        private void FixedUpdate()
        {
            // Gated on real time rather than physics time, so the tick rate holds at 15 Hz
            // regardless of fixedDeltaTime or time scale.
            if (nextFrameTime > Time.realtimeSinceStartup) return;
            nextFrameTime = Time.realtimeSinceStartup + 1f / frameRateUpdate;
            CheckStuckTime();
            SetInput();
            UpdateWaypoints();
        }

        protected override void SetInput()
        {
            // check if needed to break
            float breakVal = CalculateCornerBreak(current);
            var steerInput = 0f;


            // first calculate how far off we are (in m) from the line between current and next
            float cte = GhostingUtils.GetCrossTrackError(kartPhysics.Pivot.position, current.Position, next.Position);
            // Trimmed before the possible add in the fallback, so after adding the list holds up
            // to seven entries.
            if (listLastErrors.Count > maxErrorsSize)
            {
                listLastErrors.RemoveAt(0);
            }

            (float driftTarget, float steerVal) driftInfo = EvaluteDrifting(next, kartPhysics.Pivot);

            float driftTarget = driftInfo.driftTarget;


            float targetPos = 0f;

            bool isDrifting = driftTarget != .0f;


            float pathError = 0;
            
            Vector3[] waypointPositions = Array.Empty<Vector3>();

            float distanceWayPoints = 1;

            // Deferred so that, when invoked, it sees the pathError and waypointPositions filled
            // in by the block below.
            Action steerCalculation = () =>
            {
                if (predictionPoints == null || predictionPoints.Length == 0)
                {
                    // Fallback: clamp the error to ±5, scale it to ±1, flip it by SteerDirection,
                    // then drive the PID toward a target of zero.
                    cte = Mathf.Clamp(cte, -errorThresholdVal, errorThresholdVal);
                    float normalizedCTE = cte / errorThresholdVal * -GhostingUtils.SteerDirection(kartPhysics.Pivot, kartPhysics.Pivot.position, next.Position);

                    if (kartPhysics.LocalVel.magnitude > 0) listLastErrors.Add(normalizedCTE);
                    steerInput = pidController.Compute(targetPos, normalizedCTE, false);
                }
                
                else
                {
                    // Starts from last tick's steer, so StepPrediction has a value to keep when no
                    // sample improves on pathError.
                    steerInput = currentInput;
                    var itResult     = StepPrediction(steerInput, Time.fixedDeltaTime, pathError, waypointPositions);

                    steerInput = itResult.Item2;
                    currentInput = steerInput;
                    lastFrameError = pathError;
                    
                }
            };

            // Collects one waypoint position per prediction point by following Next[0] from next;
            // at the end of a chain, the last waypoint is repeated.
            if (predictionPoints != null && predictionPoints.Length > 0)
            {
                Waypoint auxWp = next;
                waypointPositions = new Vector3[predictionPoints.Length];
                for (var i = 0; i < waypointPositions.Length; i++)
                {
                    waypointPositions[i] = auxWp.Position;
                    if (auxWp.Next.Count > 0)
                    {
                        distanceWayPoints += (auxWp.Next[0].Position - auxWp.Position).magnitude;
                        auxWp              = auxWp.Next[0];
                    }
                }
                
                // Scores last tick's predicted arc against these waypoints; the result is the
                // baseline StepPrediction must match or beat.
                pathError = CalculatePredictionError(kartPhysics.Pivot.position, predictionPoints, waypointPositions);
            }

            if (isDrifting)
            {
                // Start Drifting!
                if (kartPhysics.IsKartOnDriftState && !hasTriedDrift)
                {
                    steerInput = driftTarget;
                    hasTriedDrift = true;
                }
                else if (!hasTriedDrift && !kartPhysics.Grounded)
                {
                    steerInput = driftTarget;
                }
                else
                {
                    steerCalculation.Invoke();
                }
            }
            else
            {
                steerCalculation.Invoke();
            }

            // Re-arms the drift trigger once the recorded drift for the next waypoint is zero.
            if (driftTarget == 0)
                hasTriedDrift = false;


            // Break system
            float AccelerationPower;
            float BreakPower;

            // A positive reverseTryTime from the base handler switches to full brake with inverted
            // steering. Otherwise acceleration eases off by a tenth of the corner brake; for
            // example, breakVal 0.5 gives 0.95 acceleration and 0.5 brake.
            if (reverseTryTime <= 0)
            {
                AccelerationPower = 1 - breakVal * 0.1f;
                BreakPower        = breakVal;
            }
            else
            {
                AccelerationPower = 0;
                BreakPower        = 1;
                steerInput        *= -1;
              }

            if (!kartPhysics.Grounded && !kartPhysics.AirGrounded)
            {
                steerInput = 0;
            }

            // AI Forced Steer Thingy
            if (!Mathf.Approximately(forcedSteerInput, 0))
            {
                steerInput = forcedSteerInput;
                Controllable.SetJumping(1);
            }

            // Update Steer and Throttle
            var finalSteerInput = Mathf.Clamp(steerInput, -1.0f, 1.0f);

            HandleTricks();

            Controllable.SetJumping(isDrifting ? 1 : 0);
            Controllable.SetSteering(finalSteerInput);
            Controllable.SetAccelerating(AccelerationPower);
            Controllable.SetBraking(BreakPower);
            
            float targetTurnSpeed = kartPhysics.GetTargetTurnSpeed(finalSteerInput);
            
            
            // Predicts the arc the kart will follow with the steer just sent and stores it in
            // predictionPoints for the next tick's error score; the local predictions array is
            // only a working buffer.
            var predictions = new Vector3[predictionStepCount + 1];
            var pivot = kartPhysics.Pivot;
            GetCurvePredictions(predictionStepCount, targetTurnSpeed, Time.fixedDeltaTime, pivot.position, pivot.forward,
                pivot.up, kartPhysics.GetComponent<Rigidbody>().velocity, ref predictions, ref predictionPoints);
        }

        private void UpdateWaypoints()
        {
            var toNext = next.Position    - current.Position;
            var toCar  = next.Position - kartPhysics.Pivot.position;

            // This is the cross-track value reused as a progress measure along the segment.
            var crossTrackError = GhostingUtils.GetCrossTrackError(kartPhysics.Pivot.position, current.Position, next.Position);

            // Advances early when the cross-track value is more than half the segment length, the
            // kart is within the threshold of next and it is not drifting; for example, a 30-unit
            // segment needs a value above 15.
            if (crossTrackError > toNext.magnitude - crossTrackError && toCar.magnitude < waypointDistanceThreshold &&
                   !kartPhysics.Drifting)
            {
                SetNext();
            }

            // Maybe we went past more than one waypoint or... exactly! we were at the intersection.
            while (GhostingUtils.HasPassedWaypoint(kartPhysics.Pivot.position, current.Position, next.Position))
            {
                // Stops at the end of a chain, where SetNext cannot change the segment and the
                // pass test would otherwise stay true forever.
                if (next.Next.Count <= 0) break;
                SetNext();
            }
        }


        // Triple Checker for having next. That's not that much, but OK.
        private void SetNext()
        {
            // Leaves current and next unchanged at the end of a chain.
            if (next.Next.Count <= 0) return;
            var nextNext = next.Next[0];
            current = next;
            next    = nextNext;
            // Errors measured against the old segment no longer apply.
            listLastErrors.Clear();
        }


        /// <summary>
        /// Ignores nextTargetPos and instead picks a target among the waypoints ahead of current.
        /// </summary>
        protected override float CalculateSteeringInput(Transform pivot, Vector3 nextTargetPos)
        {
            return EvaluteNextWaypoints(current, pivot);
        }


        // In this case we will not use recursivity as we don't care for the chain (we just want to know if it's worth to go to the next wp)
        private float EvaluteNextWaypoints(Waypoint wp, Transform pivot)
        {
            // Starts at the first successor of wp, or at wp itself if it has none, and walks up to
            // four waypoints along Next[0], staying on the last one at a chain end.
            var wpToEvaluate = wp.Next.Count > 0 ? wp.Next[0] : wp;
            var maximumError = 0f;
            var targetPos    = wp.Position;

            for (var i = 0; i < foreseeWaypointsCount; i++)
            {
                var toWaypoint = wpToEvaluate.Position - kartPhysics.Pivot.position;
                var forwardPivotTraslated =
                    Vector3.ProjectOnPlane(kartPhysics.Pivot.forward, wpToEvaluate.Normal);
                var  toWaypointTraslated = Vector3.ProjectOnPlane(toWaypoint.normalized, wpToEvaluate.Normal);
                // Angle in degrees between the kart's heading and the direction to the waypoint,
                // with both flattened onto the waypoint's plane.
                var  error               = Vector3.Angle(forwardPivotTraslated, toWaypointTraslated);
                // Only headings off by 5 to 50 degrees count, and the raw angle is compared with
                // the stored maximum, which holds damped values.
                if (error >= tolerance && error <= maxErrorThresholdval && error > maximumError)
                {
                    var distance = (wpToEvaluate.Position - transform.position).magnitude;

                    // The damp falls from 1 at zero distance to 0.5 at 100 units and to 0 at 200
                    // or more; for example, a 20 degree error at 100 units stores 10.
                    var damp = dampCurve.Evaluate(
                        Mathf.Clamp01(distance / maxDistanceDamp));

                    maximumError = Mathf.Max(maximumError, error * damp);

                    // Only save the position that we know about
                    targetPos = wpToEvaluate.Position;
                }

                if (wpToEvaluate.Next.Count > 0) wpToEvaluate = wpToEvaluate.Next[0];
            }

            // If no waypoint qualifies, the target stays at wp's own position.
            return CalculateSteeringInput(pivot, targetPos, rb.velocity);
        }

        private (float, float) EvaluteDrifting(Waypoint wp, Transform pivot)
        {
            var driftInfo = (0f, 0f);

            // Requires ghostWps to have an entry for every waypoint Sequence; Item1 is the
            // recorded drift and Item2 the recorded steering.
            var ghostDrift = ghostWps[wp.Sequence];
            driftInfo.Item1 = ghostDrift.Drift;
            driftInfo.Item2 = ghostDrift.Steering;

            return driftInfo;
        }

        /// <summary>
        /// Distance-to-weight curve that EvaluteNextWaypoints samples with an input from 0 to 1,
        /// where 1 means maxDistanceDamp or farther.
        /// </summary>
        private AnimationCurve GenerateDampCurve()
        {
            var dampCurve = new AnimationCurve();
            var keyFrames = new List<Keyframe>();
            keyFrames.Add(new Keyframe(0f, 1f, 0f, -0.5f)); // First Key. Play it close
            keyFrames.Add(new Keyframe(0.5f, 0.5f, -1f, -1f)); // Second Key. Mid distance
            keyFrames.Add(new Keyframe(1f, 0f, 0f, 0f)); // Last Key. Far far Away
            dampCurve.keys = keyFrames.ToArray();
            return dampCurve;
        }

        private void
            GetCurvePredictions(int predictionStepCount, float targetTurnSpeed, float dt, Vector3 kartPos,
                Vector3 kartForward, Vector3 kartUp, Vector3 kartSpeed, ref Vector3[] predictions, ref Vector3[] returnArray)
        {
            float speed = kartSpeed.magnitude;

            // For example, targetTurnSpeed 1 with dt 0.02 gives 50.
            float predictionStep =
                targetTurnSpeed /
                dt; // The rotation we need for the curvature, in 360/sec_of_the_full_curvature. <-- not truly in 360 since dt can be arbitrary

            // Circle radius is given by (360/TotalRotationOfCurve) * |speed| / (2 * PI * predictionStep) 

            Vector3 circleCenter = Vector3.zero;
            int     i            = 0;
            predictions[0] = kartPos;
            // A near-zero turn rate is treated as straight motion, which also avoids dividing by
            // zero in the radius.
            if (!Mathf.Approximately(predictionStep, 0))
            {
                // Radius is speed divided by the turn rate in radians; for example, speed 20 at 50
                // degrees per second gives about 22.9 units. A negative turn gives a negative
                // radius, which puts the centre on the other side.
                float circleRadius = 360 * speed / (2 * Mathf.PI * predictionStep);

                // The velocity direction turned 90 degrees about the kart's up axis points toward
                // the circle centre.
                Vector3 center =
                    Quaternion.AngleAxis(90, kartUp) * kartSpeed.normalized;

                // We want to move straight to the center of the circle we are following with that radius:
                circleCenter.x = predictions[0].x + center.x * circleRadius;
                circleCenter.y = predictions[0].y + center.y * circleRadius;
                circleCenter.z = predictions[0].z + center.z * circleRadius;

                // The rotation we will apply to each new point is given by the predictionStep. From there on it's just functions
                Quaternion rotation = Quaternion.AngleAxis(predictionStep * 0.3f, kartUp);

                // And now we have to rotate advance the step we need to in the circle that is defined by just that center and radius
                // Ready to Predict!
                for (var idx = 0; idx < predictionStepCount; idx++)
                {
                    // Each new point is rotated from the previous one; returnArray receives points
                    // 1 to count, while predictions also keeps the start point at index 0.
                    var auxVector = GeometryUtils.RotatePointAroundPivot(rotation, predictions[idx], circleCenter);
                    predictions[++i] = auxVector;
                    returnArray[i - 1] = auxVector;
                }
            }
            else
            {
                for (var idx = 0; idx < predictionStepCount; idx++)
                {
                    // The straight branch moves each point forward by 0.3 s of travel in place,
                    // then copies it on. For example, speed 20 gives points 6, 12 and 18 units
                    // ahead, and predictions[0] ends at the first of them rather than at kartPos.
                    predictions[idx].x = predictions[idx].x + kartForward.x * speed * 0.3f;
                    predictions[idx].y = predictions[idx].y + kartForward.y * speed * 0.3f;
                    predictions[idx].z = predictions[idx].z + kartForward.z * speed * 0.3f;
                    predictions[++i] = predictions[idx];
                    returnArray[i - 1] = predictions[idx];
                }
            }
        }

        /// <summary>
        /// Sums triangle areas between the predicted points and the waypoint polyline as a measure
        /// of how far the predicted path strays, so lower is better. With three points it adds five
        /// triangles: kart-w0-p0, w1-w0-p0, w1-w0-p1, w2-w1-p1 and w2-w1-p2. waypoints must be at
        /// least as long as predictions.
        /// </summary>
        private float CalculatePredictionError(Vector3 kartPos, Vector3[] predictions, Vector3[] waypoints)
        {
            float sum = 0;

            int idxWp = 0;
            int idxP  = 0;

            Vector3 kartHead        = kartPos;
            Vector3 waypoint        = waypoints[idxWp];
            Vector3 predictionPoint = predictions[idxP];
            verticeArray[0] = kartHead;
            verticeArray[1] = waypoint;
            verticeArray[2] = predictionPoint;
            sum += GeometryUtils.AreaOfPolygon(ref verticeArray);
            idxWp++;
            while (idxWp < predictions.Length && idxP < predictions.Length)
            {
                waypoint                = waypoints[idxWp];
                var waypointBefore = waypoints[idxWp - 1];
                predictionPoint = predictions[idxP];

                verticeArray[0] = waypoint;
                verticeArray[1] = waypointBefore;
                verticeArray[2] = predictionPoint;

               sum += GeometryUtils.AreaOfPolygon(ref verticeArray);

                if (idxWp > idxP)
                    idxP++;
                else
                    idxWp++;
            }

            return sum;
        }

        /// <summary>
        /// Walks the same triangles as CalculatePredictionError and draws them as red Gizmos lines;
        /// each loop triangle is drawn after the indices advance.
        /// </summary>
        private void DrawPredictionError(Vector3 kartPos, Vector3[] predictions, Vector3[] waypoints)
        {
            int idxWp = 0;
            int idxP  = 0;

            Vector3 kartHead         = kartPos;
            Vector3 waypoint         = waypoints[idxWp];
            Vector3 predictionPoint  = predictions[idxP];
            Vector3[] triangleVertices          = {kartHead, waypoint, predictionPoint};
            DrawTriangleDebug(triangleVertices);

            idxWp++;
            while (idxWp < predictions.Length && idxP < predictions.Length)
            {
                triangleVertices[0]       = waypoints[idxWp];
                triangleVertices[1]       = waypoints[idxWp - 1];
                triangleVertices[2]       = predictions[idxP];

                if (idxWp > idxP)
                    idxP++;
                else
                    idxWp++;
                DrawTriangleDebug(triangleVertices);
            }
        }

        private void DrawTriangleDebug(Vector3[] vertices)
        {
            Gizmos.color = Color.red;
            Gizmos.DrawLine(vertices[0], vertices[1]);
            Gizmos.DrawLine(vertices[1], vertices[2]);
            Gizmos.DrawLine(vertices[2], vertices[0]);
        }

        /// <summary>
        /// Sweeps steer from -1 to 1 in steps of 0.2, eleven samples in all, predicts an arc for
        /// each from the current pivot and velocity, and keeps the lowest-error one. kartError is
        /// the baseline, so steerInput comes back unchanged if no sample matches or beats it.
        /// Because of &lt;=, a later, more positive sample wins a tie. Item1 reports whether
        /// kartError is under 5.
        /// </summary>
        private (bool, float) StepPrediction(float steerInput, float timeStep, float kartError, Vector3[] waypoints)
        {
            int   STEP_COUNT  = 10;
            float ERROR_LIMIT = 5f;
            

            Transform auxPivot = kartPhysics.Pivot;
            // 1/10*2 gives 0.2; float rounding may leave the last sample slightly off 1, which the
            // clamp absorbs.
            float step = 1.0f / STEP_COUNT * 2;

            float steer     = -1;

            float auxBestError = kartError;
            float desireSteer  = steerInput;

            Vector3 kartVelocity = kartPhysics.GetComponent<Rigidbody>().velocity;

            var predictions = new Vector3[predictionStepCount + 1];
            

            // Local buffers, so sampling never touches the predictionPoints field that carries
            // data between ticks.
            var predictionPoints = new Vector3[predictionStepCount];
            for (var i = 0; i <= STEP_COUNT; i++)
            {
                var steerVal = Mathf.Clamp(steer, -1, 1);
                float targetTurnSpeed = kartPhysics.GetTargetTurnSpeed(steerVal);
                GetCurvePredictions(predictionStepCount, targetTurnSpeed, timeStep,
                    auxPivot.position, auxPivot.forward, auxPivot.up, kartVelocity,
                    ref predictions, ref predictionPoints);

                var predictedError = CalculatePredictionError(auxPivot.position, predictionPoints, waypoints);
                if (predictedError <= auxBestError)
                {
                    desireSteer  = steerVal;
                    auxBestError = predictedError;
                }

                steer += step;
            }

            return (kartError < ERROR_LIMIT, Mathf.Clamp(desireSteer, -1f, 1f));
        }

        private void OnDrawGizmos()
        {
        }
    }
}
