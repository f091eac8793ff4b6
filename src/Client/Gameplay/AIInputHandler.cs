/*
 * Drives a computer-controlled kart by passing steering, throttle, brake and jump values to an
 * IControllable once per frame. Update runs stuck detection first, so SetInput sees the current
 * reverse state in the same frame. SetInput then aims along a line between points on the current
 * and next waypoints, and rubber banding scales top speed from the kart's waypoint distance to the
 * player. Events from GameplayKart are subscribed in Start and removed in OnDestroy; they flip the
 * lateral aim or force a short drift jump.
 */
using System.Collections;
using BRIBEVEL.Kart.Client.Metagame;
using BRIBEVEL.Kart.Utils;
using UnityEngine;

namespace BRIBEVEL.Kart.Client.Gameplay
{
    public class AIInputHandler : MonoBehaviour, IInputHandler
    {
        /// <summary>
        /// Receives every input this handler produces. It must be assigned before the first Update,
        /// because SetInput and the drift callbacks call it without a null check.
        /// </summary>
        public IControllable Controllable { protected get; set; }


        public bool RubberBanding = true;
        private float forcedRubberBanding;

        /// <summary>
        /// A nonzero value is applied at once as the top-speed multiplier and stops
        /// CalculateRubberBanding from changing it. Zero reapplies the last dynamic multiplier, for
        /// example 1.25 after a waypoint distance of 5 to 9.
        /// </summary>
        public float ForcedRubberBanding
        {
            private get => forcedRubberBanding;
            set
            {
                forcedRubberBanding = value;
                ApplyRubberBanding(Mathf.Approximately(value, 0f) ? currentRubberBandingMultiplier : value);
            }
        }

        /// <summary>
        /// Probability from 0 to 1 that entering a drift area starts a jump with forced steering;
        /// 0.75 succeeds about three times in four.
        /// </summary>
        public float DriftingChance = 0.75f;

        /// <summary>
        /// Scales steering near the target line. The default constant of 1 over 0..4 applies no
        /// damping until SetAIConstants replaces it.
        /// </summary>
        protected AnimationCurve steerSmoother = AnimationCurve.Constant(0f, 4f, 1f);
        /// <summary>
        /// Last dynamically applied multiplier. It starts at 1.0, so a computed 1.0 on the first
        /// frame applies nothing.
        /// </summary>
        private float currentRubberBandingMultiplier = 1.0f;
        private float makeTrickChance = 0.3f;
        private bool inputActive;

        public void SetActive(bool active)
        {
            enabled = active;
        }

        protected GameplayKart gameplayKart;
        protected Rigidbody rb;
        protected KartPhysics kartPhysics;
        /// <summary>
        /// Seconds spent below the speed threshold. okTime counts seconds at normal speed and is
        /// capped at 5.
        /// </summary>
        private float stuckTime = 0f;
        private float okTime = 0f;
        private static float BoolToFloat(bool b) => b ? 1 : 0;
        /// <summary>
        /// Positive while a reverse manoeuvre is running, counting its seconds; it is set to -1
        /// when the manoeuvre ends. SetInput brakes and mirrors steering while it is positive.
        /// </summary>
        protected float reverseTryTime = 0f;
        private int reverseAttempts = 0;
        /// <summary>
        /// Fraction from 0 to 1 across each waypoint's width that this kart aims for; it also
        /// chooses the branch at a fork.
        /// </summary>
        protected float randomFollow;
        /// <summary>
        /// Trick-area state seen last frame, so HandleTricks reacts once on entry and once on exit.
        /// </summary>
        private bool triedTrickInArea;
        /// <summary>
        /// Steering override held for 0.5 s after a drift-area entry; zero means no override.
        /// </summary>
        protected float forcedSteerInput;


        /// <summary>
        /// Interpolates linearly from left to right. For example, left (0,0,0), right (10,0,0) and
        /// random 0.3 give (3,0,0); 0 gives left and 1 gives right.
        /// </summary>
        protected virtual Vector3 GetPositionFromWaypoint(Vector3 leftPos, Vector3 rightPos, float random)
        {
            Vector3 l = leftPos;
            Vector3 r = rightPos;
            Vector3 lrDir = (r - l).normalized;
            float lrDist = Vector3.Distance(l, r);
            return l + lrDir * lrDist * random;
        }

        /// <summary>
        /// Components are fetched first because SetAIConstants reads gameplayKart.Constants and
        /// SetCallbacks subscribes to gameplayKart events.
        /// </summary>
        private void Start()
        {
            rb = GetComponent<Rigidbody>();
            gameplayKart = GetComponent<GameplayKart>();
            kartPhysics = GetComponent<KartPhysics>();

            SetAIConstants();
            SetFollowMode();
            SetCallbacks();
        }

        /// <summary>
        /// The bool check uses Unity's overloaded null test, so an already-destroyed kart is
        /// skipped.
        /// </summary>
        private void OnDestroy()
        {
            StopAllCoroutines();
            if (gameplayKart)
            {
                gameplayKart.InvertFollowMode -= InvertFollowMode;
                gameplayKart.EnteredDriftArea -= EnteredDriftArea;
                gameplayKart.ExitedDriftArea -= ExitedDriftArea;
            }
        }

        /// <summary>
        /// CheckStuckTime must run before SetInput because it updates reverseTryTime, which
        /// SetInput reads.
        /// </summary>
        protected virtual void Update()
        {
            CheckStuckTime();
            SetInput();
            CalculateRubberBanding();
        }

        protected void CheckStuckTime()
        {
            // A squared speed below 10 means a speed under about 3.16 units per second. Any faster
            // frame resets the stuck timer to 0.
            stuckTime = rb.velocity.sqrMagnitude < 10 ? stuckTime += Time.deltaTime : 0;
            // okTime drops to 0 on any stuck frame; otherwise it grows up to 5.
            okTime = stuckTime > 0 ? 0 : Mathf.Min(5, okTime + Time.deltaTime);

            // Trace: after more than 3 s stuck, the attempt counter rises once and reverseTryTime
            // counts up from 0. After 1 s it becomes -1 and stuckTime is reset, so another 3 s
            // stuck is needed before the next attempt.
            if (stuckTime > 3 || reverseTryTime > 0)
            {
                if (reverseTryTime <= 0)
                    reverseAttempts++;
                reverseTryTime = Mathf.Max(0f, reverseTryTime) + Time.deltaTime;
                if (reverseTryTime > 1)
                {
                    reverseTryTime = -1;
                    stuckTime = 0;
                }
            }

            // Three seconds at normal speed clear the attempt count.
            if (okTime > 3)
                reverseAttempts = 0;

            // This is reached on the frame a third attempt begins, and the counters reset. That
            // reverse still runs to its 1 s end, because reverseTryTime is left positive.
            if (reverseAttempts > 2)
            {
                stuckTime = 0;
                reverseAttempts = 0;
                okTime = 5;
            }
        }

        /// <summary>
        /// Mirrors the lateral aim, so 0.2 becomes 0.8, which switches the side and, at a fork, the
        /// branch.
        /// </summary>
        private void InvertFollowMode()
        {
            randomFollow = 1 - randomFollow;
        }

        private void SetCallbacks()
        {
            gameplayKart.InvertFollowMode += InvertFollowMode;
            gameplayKart.EnteredDriftArea += EnteredDriftArea;
            gameplayKart.ExitedDriftArea += ExitedDriftArea;
        }

        /// <summary>
        /// input is the steering value the drift area supplies. On a successful roll, jump is held
        /// and steering is overridden until the coroutine clears it 0.5 s later.
        /// </summary>
        private void EnteredDriftArea(float input)
        {
            if (DriftingChance > UnityEngine.Random.Range(0f, 1f))
            {
                Controllable.SetJumping(1f);
                forcedSteerInput = input;
                StartCoroutine(ResetForcedSteerWithDelay(0.5f));
            }
        }

        private void ExitedDriftArea()
        {
            Controllable.SetJumping(0f);
        }


        /// <summary>
        /// Chosen once per kart in Start; only InvertFollowMode changes it afterwards.
        /// </summary>
        private void SetFollowMode()
        {
            randomFollow = UnityEngine.Random.Range(0f, 1f);
        }

        private IEnumerator ResetForcedSteerWithDelay(float delay)
        {
            yield return new WaitForSeconds(delay);
            forcedSteerInput = 0f;
        }


        /// <summary>
        /// Replaces the field defaults with the kart's configured values; gameplayKart must already
        /// be set.
        /// </summary>
        protected void SetAIConstants()
        {
            steerSmoother = gameplayKart.Constants.AISteerSmoother;
            makeTrickChance = gameplayKart.Constants.AITrickChance;
        }

        /// <summary>
        /// The current waypoint needs at least one Next entry, because Next[0] is read
        /// unconditionally.
        /// </summary>
        protected virtual void SetInput()
        {
            var wph = gameplayKart.WayPointHandler;
            float cornerBreak = CalculateCornerBreak(wph.CurrentWaypoint);

            Waypoint currentWp = wph.CurrentWaypoint;
            Vector3 currentWpRandomPos = GetPositionFromWaypoint(currentWp.LeftPosition, currentWp.RightPosition,
                randomFollow);

            // At a fork, randomFollow below 0.5 takes Next[0] and anything else takes Next[1];
            // only the first two branches are ever picked.
            Waypoint nextWp = wph.CurrentWaypoint.Next[0];
            if (wph.CurrentWaypoint.Next.Count > 1)
            {
                nextWp = randomFollow < 0.5f
                    ? wph.CurrentWaypoint.Next[0]
                    : wph.CurrentWaypoint.Next[1];
            }

            Vector3 nextWpRandomPos =
                GetPositionFromWaypoint(nextWp.LeftPosition, nextWp.RightPosition, randomFollow);

            float distToWpLine =
                GeometryUtils.DistanceToLine(currentWpRandomPos, nextWpRandomPos - currentWpRandomPos,
                    transform.position);

            float steeringInput = CalculateSteeringInput(kartPhysics.Pivot, nextWpRandomPos);
            // Within 4 units of the line, steering is clamped and scaled by the curve at
            // distance/4; at distance 2 the curve is sampled at 0.5.
            if (distToWpLine < 4)
            {
                // Force steer stabilizer when too close to WP line
                steeringInput = Mathf.Clamp(steeringInput, -1f, 1f) * steerSmoother.Evaluate(distToWpLine / 4);
            }

            float acceleration, braking;
            // When normal, a corner gives acceleration 1 - 0.8 × 0.1 = 0.92 and braking 0.8. While
            // reversing, full brake with no throttle and mirrored steering are used.
            if (reverseTryTime <= 0)
            {
                acceleration = 1 - cornerBreak * 0.1f;
                braking = cornerBreak;
            }
            else
            {
                acceleration = 0;
                braking = 1;
                steeringInput *= -1f;
            }

            // With neither grounded flag set, steering is zeroed.
            if (!kartPhysics.Grounded && !kartPhysics.AirGrounded)
            {
                steeringInput = 0;
            }

            // A forced drift steer overrides everything above, including airborne zeroing and
            // reversing, and keeps jump held.
            if (!Mathf.Approximately(forcedSteerInput, 0f))
            {
                steeringInput = forcedSteerInput;
                Controllable.SetJumping(1f);
            }

            // Runs after the forced jump, so on a frame where the trick-area state changes, its
            // SetJumping value is the last one sent.
            HandleTricks();

            // CalculateSteeringInput can return up to ±5, so this clamp is what bounds the final
            // value.
            Controllable.SetSteering(Mathf.Clamp(steeringInput, -1, 1));
            Controllable.SetAccelerating(acceleration);
            Controllable.SetBraking(braking);
        }

        /// <summary>
        /// A corner counts when the pivot is within 20 units of the waypoint's local x origin now,
        /// but the position predicted 0.5 s ahead lies beyond 20. For example, x 15 now and x 22
        /// predicted gives 0.8. Never while drifting; otherwise the result is 0.
        /// </summary>
        protected float CalculateCornerBreak(Waypoint wp)
        {
            float nextTurn = 0;
            bool hasCornerAhead = !kartPhysics.Drifting &&
                                  Mathf.Abs(wp.transform.InverseTransformPoint(kartPhysics.Pivot.position + rb.velocity * 0.5f)
                                      .x) > 20 &&
                                  Mathf.Abs(wp.transform.InverseTransformPoint(kartPhysics.Pivot.position).x) <= 20;
            if (hasCornerAhead)
                nextTurn = 0.8f;
            return Mathf.Clamp01(nextTurn);
        }

        protected virtual float CalculateSteeringInput(Transform pivot, Vector3 nextTargetPos)
        {
            return CalculateSteeringInput(pivot, nextTargetPos, rb.velocity);
        }

        /// <summary>
        /// Both offsets are flattened onto the kart's up plane. A target not in front, including a
        /// zero offset, gives a full ±1 turn, and Mathf.Sign returns 1 for 0. Otherwise the
        /// sideways component of target offset plus velocity is multiplied by 5, so a sideways
        /// component of 0.2 already reaches 1 after clamping.
        /// </summary>
        protected float CalculateSteeringInput(Transform pivot, Vector3 targetPosition, Vector3 velocity)
        {
            Vector3 targetRelativeToKart = (targetPosition - pivot.position);
            Vector3 targetRelativeToKartProjected = Vector3.ProjectOnPlane(targetRelativeToKart, pivot.up);

            Vector3 velocityTargetRelativeToKart = (targetPosition - pivot.position + velocity);
            Vector3 velocityTargetRelativeToKartProjected =
                Vector3.ProjectOnPlane(velocityTargetRelativeToKart, pivot.up);

            if (!(Vector3.Dot(pivot.forward, targetRelativeToKartProjected.normalized) > 0f))
                return Mathf.Sign(Vector3.Dot(pivot.right, velocityTargetRelativeToKartProjected.normalized));

            return Vector3.Dot(pivot.right, velocityTargetRelativeToKartProjected.normalized) * 5f;
        }

        protected void CalculateRubberBanding()
        {
            if (!RubberBanding)
                return;

            // If RubberBandingMultiplier have been forced manually, don't calculate it dynamically
            if (!Mathf.Approximately(ForcedRubberBanding, 0f))
                return;


            // Calculate RubberBanding multiplier
            float rubberBandingMultiplier = 0.85f;
            // Bands: 10 or more gives 1.55, 5–9 gives 1.25, -1 to 4 gives 1.0, -4 to -2 gives
            // 0.95, and -5 or less keeps 0.85.
            int waypointsDist = gameplayKart.DistanceToPlayerInWaypoints;
            if (waypointsDist >= 10)
            {
                rubberBandingMultiplier = 1.55f;
            }
            else if (waypointsDist >= 5)
            {
                rubberBandingMultiplier = 1.25f;
            }
            else if (waypointsDist > -2)
            {
                rubberBandingMultiplier = 1.0f;
            }
            else if (waypointsDist > -5)
            {
                rubberBandingMultiplier = 0.95f;
            }

            // Only apply rubber banding if it is different to the current one
            if (!Mathf.Approximately(currentRubberBandingMultiplier, rubberBandingMultiplier))
            {
                ApplyRubberBanding(rubberBandingMultiplier);
                currentRubberBandingMultiplier = rubberBandingMultiplier;
            }
        }

        /// <summary>
        /// Scales only TopSpeed. gameplayKart is null before Start, so a ForcedRubberBanding set
        /// earlier is stored but not applied here.
        /// </summary>
        private void ApplyRubberBanding(float multiplier)
        {
            if (gameplayKart == null)
                return;


            gameplayKart.PhysicsAttributes.ResetOriginalAttributes();
            KartPhysicsAttributes attributes = gameplayKart.PhysicsAttributes.GetOriginal();

            attributes.TopSpeed *= multiplier;
            gameplayKart.PhysicsAttributes.SaveOriginalAttributes(attributes);
        }

        protected void HandleTricks()
        {
            // XOR is true only when the area state differs from the last recorded one. Entry rolls
            // makeTrickChance for a jump; exit sends 0.
            if (kartPhysics.IsOnTrickArea ^ triedTrickInArea)
            {
                triedTrickInArea = kartPhysics.IsOnTrickArea;
                Controllable.SetJumping(BoolToFloat(
                    kartPhysics.IsOnTrickArea && UnityEngine.Random.Range(0f, 1f) < makeTrickChance));
            }
        }
    }
}
