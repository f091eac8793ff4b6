using System;
using System.Collections;
using BRIBEVEL.Kart.Client.Metagame;
using UnityEngine;

namespace BRIBEVEL.Kart.Client.Gameplay
{
    /// <summary>
    /// The kart's rigidbody controller, driven through IControllable by its input handlers. Each
    /// fixed step a raycast suspension holds it over the track, the throttle moves its forward speed
    /// toward the top speed at the acceleration rate, the steer handler turns it and sideways
    /// friction takes out its slide. Holding jump while steering starts a drift, which charges a
    /// turbo level every MinDriftTime and fires it when released. Attributes come from
    /// GameplayKart.PhysicsAttributes.Get() and constants from GameplayKart.Constants.
    /// </summary>
    public class KartPhysics : MonoBehaviour, IControllable
    {
        public enum TurboType
        {
            None,
            Vacuum,
            Small,
            Medium,
            Trick,
            Special,
            Big,
            Coin
        }

        public Transform Pivot;
        public Transform theCamSmoother;
        /// <summary>
        /// How fast the kart sinks while the glider is open; set by the glider area.
        /// </summary>
        public float gliderFallSpeed;

        public event Action KartFell;
        public event Action ReturningKartToPosition;
        public event Action<bool> GliderTriggered;
        public event Action<TurboType> TurboTriggered;
        public event Action TurboOff;
        public event Action<float, bool, bool> KartIsOffRoad;
        public event Action KartOutOffRoad;

        /// <summary>
        /// The player's steering helper: it turns the kart away from walls ahead.
        /// </summary>
        public bool DriveAssistantOn { get; set; }
        /// <summary>
        /// Set while the start turbo counts down; the kart holds still, the accelerator revving
        /// the engine instead.
        /// </summary>
        public bool OnStartTurbo { get; set; }
        public bool IsOnGliderArea { get; set; }
        public bool IsOnTrickArea { get; set; }
        public bool IsOnResetArea { get; set; }
        public bool IsOnSafeJumpArea { get; set; }
        public Transform GliderTarget { get; set; }
        public Transform GliderStart { get; set; }
        /// <summary>
        /// The kart's driver.
        /// </summary>
        private ISteerHandler SteerHandler { get; } = new DefaultKartSteerHandler();

        /// <summary>
        /// Entering a turbo area fires a special turbo.
        /// </summary>
        public bool IsOnTurboArea
        {
            get { return onTurboArea; }
            set
            {
                if (value && !onTurboArea)
                {
                    AddTurbo(TurboType.Special);
                }

                onTurboArea = value;
            }
        }

        public bool Grounded { get; private set; }
        /// <summary>
        /// In the air where it is meant to be (a safe jump area, or after a waypoint that starts an
        /// airborne stretch): it still steers as if grounded.
        /// </summary>
        public bool AirGrounded { get; private set; }
        /// <summary>
        /// Jump was pressed while steering and is still held.
        /// </summary>
        public bool IsKartOnDriftState { get; private set; }
        /// <summary>
        /// The drift has lasted MinDriftTime, so it counts.
        /// </summary>
        public bool Drifting { get; private set; }
        /// <summary>
        /// -1 for a drift to the left, 1 to the right.
        /// </summary>
        public float DriftDir { get; private set; }
        /// <summary>
        /// The steer the kart turned by last, -1 to 1; into the drift while drifting.
        /// </summary>
        public float SteerFactor { get; private set; }
        public Vector3 GroundNormal { get; private set; }
        public Vector3 LocalVel { get; private set; }
        public float AttackPower => gameplayKart.PhysicsAttributes.Get().Attack;
        /// <summary>
        /// Time.time at the last Update and Time.fixedTime at the last FixedUpdate; items on the
        /// kart move their bodies on by its velocity over the gap.
        /// </summary>
        public float theTime { get; private set; }
        public float theFixedTime { get; private set; }

        private Rigidbody rb;
        private GameplayKart gameplayKart;
        private KartVisuals visuals;
        private KartAnimations animations;
        private KartAudio kartAudio;
        private KartGameplayMetrics metrics;
        private int trackMask;
        private int obstacleMask;

        private float accelerating;
        private float braking;
        private float steering;
        private bool jumping;
        private float holdingSteerTime;
        private float driftTime;
        private TurboType driftLevel;
        private TurboType turbo;
        private bool onTurboArea;
        private bool tricking;
        private bool gliding;
        private bool offRoad;

        public void SetAccelerating(float value)
        {
            accelerating = value;
        }

        public void SetBraking(float value)
        {
            braking = value;
        }

        public void SetSteering(float value)
        {
            steering = Mathf.Clamp(value, -1f, 1f);
        }

        /// <summary>
        /// Pressing jump in a trick area starts a trick; pressing it on the ground while steering
        /// starts a drift, and letting go ends it.
        /// </summary>
        public void SetJumping(float value)
        {
            var pressed = value > 0f;
            if (pressed && !jumping)
            {
                animations.DoJumpingAnimation();
                if (IsOnTrickArea && !tricking)
                {
                    tricking = true;
                    visuals.Tricking = true;
                }
                else if (Grounded && steering != 0f && LocalVel.z > 0f)
                {
                    IsKartOnDriftState = true;
                    DriftDir = Mathf.Sign(steering);
                    metrics.DriftsInitialized++;
                }
            }
            else if (!pressed && IsKartOnDriftState)
            {
                EndDrift();
            }

            jumping = pressed;
        }

        public void OnUseItem()
        {
            gameplayKart.UseItem();
        }

        /// <summary>
        /// The turn the steer handler gives for this steer now, in degrees per fixed step, without
        /// counting it as held.
        /// </summary>
        public float GetTargetTurnSpeed(float steerInput)
        {
            var holding = holdingSteerTime;
            return GetTurn(steerInput, gameplayKart.PhysicsAttributes.Get().Handling, ref holding);
        }

        public void AddStartTurbo(TurboType level)
        {
            AddTurbo(level);
        }

        public void AddCoinTurbo()
        {
            AddTurbo(TurboType.Coin);
        }

        public void AddSpecialTurbo()
        {
            AddTurbo(TurboType.Special);
        }

        /// <summary>
        /// Slipstreaming: another kart in this kart's vacuum area gives it a turbo.
        /// </summary>
        public void OnVacuumArea(bool inside)
        {
            if (!inside)
            {
                return;
            }

            metrics.VacuumCaught++;
            AddTurbo(TurboType.Vacuum);
        }

        /// <summary>
        /// A hit stops the kart, cancels its drift, and wears its endurance by the damage scaled by
        /// the attack against its defense, in percentage points.
        /// </summary>
        public void TookDamage(float damage, float attack)
        {
            var attributes = gameplayKart.PhysicsAttributes;
            attributes.SetEndurancePercentage(attributes.EndurancePercentage - damage * attack / attributes.Get().Defense);

            driftLevel = TurboType.None;
            if (IsKartOnDriftState)
            {
                EndDrift();
            }

            rb.velocity = Vector3.Project(rb.velocity, transform.up);
            kartAudio.PlayCollision();
        }

        /// <summary>
        /// The open glider takes gravity off the kart and carries it along the glider area's line.
        /// </summary>
        public void SetGliderEnabled(bool enabled)
        {
            if (gliding == enabled)
            {
                return;
            }

            gliding = enabled;
            rb.useGravity = !enabled;
            GliderTriggered?.Invoke(enabled);
        }

        private void Awake()
        {
            rb = GetComponent<Rigidbody>();
            gameplayKart = GetComponent<GameplayKart>();
            visuals = GetComponent<KartVisuals>();
            animations = GetComponent<KartAnimations>();
            kartAudio = GetComponentInChildren<KartAudio>();
            metrics = GetComponent<KartMetricsBehaviour>().Gameplay;
            trackMask = LayerMask.GetMask("Track");
            obstacleMask = LayerMask.GetMask("Obstacle");
        }

        private void Update()
        {
            theTime = Time.time;
        }

        private void FixedUpdate()
        {
            theFixedTime = Time.fixedTime;
            var attributes = gameplayKart.PhysicsAttributes.Get();
            var constants = gameplayKart.Constants;
            var waypoints = gameplayKart.WayPointHandler;
            var dt = Time.fixedDeltaTime;
            rb.mass = attributes.Mass;

            Grounded = Physics.Raycast(transform.position, -transform.up, out var groundHit, constants.SuspensionDistance, trackMask);
            GroundNormal = Grounded ? groundHit.normal : transform.up;
            AirGrounded = !Grounded && (IsOnSafeJumpArea || waypoints.LastWaypoint.IsAirborneWaypoint);
            if (Grounded)
            {
                // The suspension: a spring over the ground, damped along its normal, and the kart
                // kept square to the ground.
                var compression = constants.SuspensionDistance - groundHit.distance;
                var normalSpeed = Vector3.Dot(rb.velocity, GroundNormal);
                rb.AddForce(GroundNormal * (compression * constants.SpringForce - normalSpeed * constants.SpringDampening), ForceMode.Acceleration);
                rb.MoveRotation(Quaternion.LookRotation(Vector3.ProjectOnPlane(transform.forward, GroundNormal), GroundNormal));
            }

            var local = transform.InverseTransformDirection(rb.velocity);
            // Off the track's edges the kart keeps only its OffRoad share of its top speed.
            var across = waypoints.DistanceToCenterOfTrack;
            UpdateOffRoad(across <= 0f || across >= 1f, local.z / attributes.TopSpeed);
            var topSpeed = offRoad ? attributes.TopSpeed * Mathf.Clamp01(attributes.OffRoad) : attributes.TopSpeed;

            if (Grounded)
            {
                var throttle = OnStartTurbo ? 0f : accelerating - braking;
                var rate = attributes.Acceleration * dt;
                local.z += Mathf.Clamp(throttle * topSpeed - local.z, -rate, rate);

                // Each step sideways friction takes its share of the slide out; a drift keeps the
                // kart sliding out of the turn by the drift angle.
                var slide = 0f;
                if (IsKartOnDriftState)
                {
                    var angle = Mathf.Lerp(constants.MinDriftAngle, constants.MaxDriftAngle, (1f + steering * DriftDir) / 2f);
                    slide = -DriftDir * Mathf.Tan(angle * Mathf.Deg2Rad) * local.z;
                }

                local.x = Mathf.Lerp(local.x, slide, constants.SidewaysFriction);
                if (IsKartOnDriftState && driftTime < constants.DriftSwingDuration)
                {
                    local.x -= DriftDir * constants.DriftSwingForce * dt;
                }

                rb.velocity = transform.TransformDirection(local);
            }

            LocalVel = local;
            Steer(attributes, constants);

            if (IsKartOnDriftState)
            {
                ChargeDrift(constants, dt);
            }

            if (tricking && Grounded && !IsOnTrickArea)
            {
                tricking = false;
                visuals.Tricking = false;
                AddTurbo(TurboType.Trick);
            }

            if (turbo != TurboType.None && local.z <= topSpeed)
            {
                turbo = TurboType.None;
                TurboOff?.Invoke();
                kartAudio.StopEngineTurbo();
            }

            Glide();

            if (IsOnResetArea)
            {
                IsOnResetArea = false;
                StartCoroutine(ReturnToPosition(constants.RescueDelay));
            }

            PlayTires();
            gameplayKart.Speed = Mathf.RoundToInt(rb.velocity.magnitude);
            metrics.DistanceTraveled += rb.velocity.magnitude * dt;
            if (braking > 0f)
            {
                metrics.TimeBraking += dt;
            }
        }

        /// <summary>
        /// While drifting the steer is taken into the drift (none when steering fully against it)
        /// and turned with the Drift attribute for handling; fully in the air the turn drops to the
        /// AirSteer share.
        /// </summary>
        private void Steer(KartPhysicsAttributes attributes, KartConstants constants)
        {
            var steer = IsKartOnDriftState ? DriftDir * (1f + steering * DriftDir) / 2f : steering;
            var turn = GetTurn(steer, IsKartOnDriftState ? attributes.Drift : attributes.Handling, ref holdingSteerTime);
            if (!Grounded && !AirGrounded)
            {
                turn *= constants.AirSteer;
            }

            if (DriveAssistantOn && Grounded)
            {
                turn += AssistSteering(constants);
            }

            SteerFactor = steer;
            animations.SteerFactor = steer;
            metrics.AngleTraveled += Mathf.Abs(turn);
            rb.MoveRotation(Quaternion.AngleAxis(turn, transform.up) * rb.rotation);
        }

        private float GetTurn(float steer, float handling, ref float holding)
        {
            return SteerHandler.GetSteering(steer, ref holding, handling, LocalVel, Grounded || AirGrounded, gameplayKart.Constants.SteerCurve);
        }

        /// <summary>
        /// The steering helper looks ahead of the pivot, further the faster the kart goes, and turns
        /// it away from a wall it sees: by MaxAngleOfRotation a second right at the wall, decaying
        /// toward MinAngleOfRotation with the distance.
        /// </summary>
        private float AssistSteering(KartConstants constants)
        {
            var reach = constants.FrontRaycastSizeBase + LocalVel.z / constants.FrontRaycastSizeSpeedModifier;
            if (!Physics.Raycast(Pivot.position, Pivot.forward, out var wallHit, reach, obstacleMask))
            {
                return 0f;
            }

            var angle = Mathf.Lerp(constants.MinAngleOfRotation, constants.MaxAngleOfRotation, Mathf.Exp(-constants.ExponentialDecay * wallHit.distance)) * Time.fixedDeltaTime;
            metrics.HelperAngle += angle;
            metrics.HelperSteering += Time.fixedDeltaTime;
            return Mathf.Sign(Vector3.Dot(wallHit.normal, Pivot.right)) * angle;
        }

        /// <summary>
        /// Each MinDriftTime held charges the next level: Small, Medium, then Big. A drift ends when
        /// the kart stops going forward.
        /// </summary>
        private void ChargeDrift(KartConstants constants, float dt)
        {
            driftTime += dt;
            gameplayKart.DriftTime = driftTime;
            Drifting = driftTime >= constants.MinDriftTime;

            var charges = (int)(driftTime / constants.MinDriftTime);
            var level = charges >= 3 ? TurboType.Big
                : charges == 2 ? TurboType.Medium
                : charges == 1 ? TurboType.Small : TurboType.None;
            if (level != driftLevel)
            {
                driftLevel = level;
                kartAudio.PlayTurboCharge(level);
                visuals.PlayStartTurboParticles(level);
            }

            if (LocalVel.z <= 0f)
            {
                EndDrift();
            }
        }

        /// <summary>
        /// Fires the charged level's turbo.
        /// </summary>
        private void EndDrift()
        {
            if (driftLevel == TurboType.Small)
            {
                metrics.Drift1Used++;
            }
            else if (driftLevel == TurboType.Medium)
            {
                metrics.Drift2Used++;
            }
            else if (driftLevel == TurboType.Big)
            {
                metrics.Drift3Used++;
            }

            AddTurbo(driftLevel);
            IsKartOnDriftState = false;
            Drifting = false;
            driftTime = 0f;
            gameplayKart.DriftTime = 0f;
            driftLevel = TurboType.None;
            visuals.StopDriftParticles();
            kartAudio.StopSkidAsphalt();
        }

        /// <summary>
        /// A turbo pushes the kart forward by its Turbo attribute, twice for a Medium charge and
        /// three times for a Big one; it lasts until the kart is back down to its top speed.
        /// </summary>
        private void AddTurbo(TurboType type)
        {
            if (type == TurboType.None)
            {
                return;
            }

            var strength = type == TurboType.Big ? 3f : type == TurboType.Medium ? 2f : 1f;
            rb.velocity += transform.forward * gameplayKart.PhysicsAttributes.Get().Turbo * strength;
            turbo = type;
            TurboTriggered?.Invoke(type);
            kartAudio.PlayEngineTurbo(type);
            animations.DoTurboAnimation();
        }

        private void UpdateOffRoad(bool isOffRoad, float speedRatio)
        {
            if (isOffRoad)
            {
                KartIsOffRoad?.Invoke(speedRatio, turbo != TurboType.None, gliding);
            }
            else if (offRoad)
            {
                KartOutOffRoad?.Invoke();
            }

            offRoad = isOffRoad;
        }

        /// <summary>
        /// Leaving the ground in a glider area opens the glider, and landing closes it.
        /// </summary>
        private void Glide()
        {
            if (IsOnGliderArea && !Grounded)
            {
                SetGliderEnabled(true);
            }
            else if (Grounded)
            {
                SetGliderEnabled(false);
            }

            if (gliding)
            {
                var line = GliderTarget.position - GliderStart.position;
                var velocity = rb.velocity;
                line.y = velocity.y = 0f;
                rb.velocity = line.normalized * velocity.magnitude + Vector3.down * gliderFallSpeed;
            }
        }

        private void PlayTires()
        {
            if (!Grounded)
            {
                return;
            }

            if (IsKartOnDriftState)
            {
                if (offRoad)
                {
                    kartAudio.PlaySkidDirt();
                }
                else
                {
                    kartAudio.PlaySkidAsphalt();
                }
            }
            else if (offRoad)
            {
                kartAudio.PlayMudTires();
            }
            else if (steering != 0f)
            {
                kartAudio.PlayTurnTires();
            }
            else
            {
                kartAudio.PlayStandardTires();
            }
        }

        /// <summary>
        /// After a fall the kart is put back, RescueDelay later, at the last waypoint it passed (or
        /// the one before, where that one says so) and faces on along the track.
        /// </summary>
        private IEnumerator ReturnToPosition(float delay)
        {
            KartFell?.Invoke();
            ReturningKartToPosition?.Invoke();

            yield return new WaitForSeconds(delay);

            var waypoint = gameplayKart.WayPointHandler.LastWaypoint;
            if (waypoint.ResetToPrevious)
            {
                waypoint = waypoint.Previous[0];
            }

            SetGliderEnabled(false);
            transform.position = waypoint.Position;
            transform.rotation = Quaternion.LookRotation(waypoint.Next[0].Position - waypoint.Position);
            rb.velocity = Vector3.zero;
        }

        private void OnCollisionEnter(Collision collision)
        {
            if (collision.collider.gameObject.layer != LayerMask.NameToLayer("Obstacle"))
            {
                return;
            }

            metrics.WallHits++;
            if (Drifting)
            {
                metrics.WallHitsWhileDrifting++;
            }

            kartAudio.PlayCollision();
        }
    }
}
