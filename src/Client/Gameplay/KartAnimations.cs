/*
 * Drives the driver's Animator and head from gameplay events. Each frame Update eases the steering
 * value into the Steering float and turns the head toward the nearest kart reported since the last
 * frame, or eases it back to its rest pose when none was reported. KartLookCollider feeds targets
 * through LookAtOtherKart, which only records them; HandleLookDirection uses them and then clears
 * them. The event methods set triggers or the WonRace and LostRace bools, and every Animator call
 * is skipped while Animator is null. Init also fetches KartVisuals, which the look logic needs
 * once a target has been seen.
 */
using System.Collections.Generic;
using BRIBEVEL.Kart.Client.Metagame;
using UnityEngine;
using UnityEngine.Serialization;

namespace BRIBEVEL.Kart.Client.Gameplay
{
    public class KartAnimations : MonoBehaviour
    {
        [FormerlySerializedAs("animator")]
        public Animator Animator;
        [FormerlySerializedAs("headOfDriver")]
        public Transform HeadOfDriver;
        public Transform Pivot;
        
        /// <summary>
        /// These must match parameter names in the Animator controller.
        /// </summary>
        private const string SteeringAnimationKey = "Steering";
        private const string WonRaceAnimationKey = "WonRace";
        private const string LostRaceAnimationKey = "LostRace";
        private const string JumpingAnimationKey = "Jumping";
        private const string EnemyHitAnimationKey = "TargetHit";
        private const string ItemUsedAnimationKey = "ItemUsed";
        private const string DamagedByItemAnimationKey = "DamageTaken";
        private const string TurboAnimationKey = "Turbo";
        private const string IdleOffKartAnimationKey = "IdleOffKart";

        private KartVisuals kartVisuals;
        
        private float currentSteerFactor;
        /// <summary>
        /// Target steer value written by the kart; only the smoothed currentSteerFactor reaches the
        /// Animator.
        /// </summary>
        public float SteerFactor { private get; set; }

        private bool isSeeingAKart = false;
        /// <summary>
        /// Nearest kart position seen since the last look update. It is reset to float.MaxValue
        /// after each use so that any new target counts as nearer.
        /// </summary>
        private Vector3 sightTarget;
        /// <summary>
        /// Head's local rotation captured in Init; the head eases back toward it and
        /// ResetLookDirection snaps to it.
        /// </summary>
        private Quaternion startRotation;
        /// <summary>
        /// Flips each frame that has no target, so the ease-back step runs only every other frame.
        /// </summary>
        private bool easeBackThisFrame = false;
        private KartLookCollider kartLookCollider;

        public void Init(Animator anim, Transform head)
        {
            Animator = anim;
            HeadOfDriver = head;
            // Identity when no head is given, since both look methods return early in that case.
            startRotation = HeadOfDriver == null ? Quaternion.identity : HeadOfDriver.localRotation;
            kartVisuals = GetComponent<KartVisuals>();
        }

        private void Update()
        {
            if (Animator == null)
            {
                return;
            }

            HandleSteeringAnimation();
            HandleLookDirection();
        }

        private void HandleSteeringAnimation()
        {
            // Moves 10% of the remaining gap per frame, so the result depends on frame rate: going
            // from 0 toward 1 it reads 0.1, 0.19 and 0.271 over three frames.
            currentSteerFactor = Mathf.Lerp(currentSteerFactor, SteerFactor, 0.1f);
            Animator.SetFloat(SteeringAnimationKey, currentSteerFactor);
        }

        private void HandleLookDirection()
        {
            if (HeadOfDriver == null)
            {
                return;
            }

            // While Tricking is true, the target is neither used nor cleared. LookAt with zeroed
            // roll only computes the goal rotation; the head is then put back and lerped toward it
            // by 6*deltaTime, which is about 0.1 per frame at 60 fps.
            if (isSeeingAKart && !kartVisuals.Tricking)
            {
                // Save current rotation
                var currentRot = HeadOfDriver.localRotation;
                // Look at target
                HeadOfDriver.LookAt(sightTarget);
                // Set the new euler angles
                HeadOfDriver.localEulerAngles = new Vector3(HeadOfDriver.localEulerAngles.x,
                    HeadOfDriver.localEulerAngles.y, 0.0f);
                // Save the look rotation
                var lookRot = HeadOfDriver.localRotation;
                // Set the current rotation back
                HeadOfDriver.localRotation = currentRot;
                // Rotate Lerp
                HeadOfDriver.localRotation = Quaternion.Lerp(HeadOfDriver.localRotation, lookRot,
                    6.0f * Time.deltaTime);

                // Clearing both flags means the head keeps turning only while the look collider
                // keeps reporting a kart.
                isSeeingAKart = false;
                sightTarget = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
            }
            else if (easeBackThisFrame)
            {
                // The factor 2*deltaTime is about 0.033 at 60 fps, and it is applied only every
                // other frame, so easing back is much slower than turning toward a kart.
                HeadOfDriver.localRotation = Quaternion.Lerp(HeadOfDriver.localRotation, startRotation,
                    2.0f * Time.deltaTime);
                easeBackThisFrame = false;
            }
            else
            {
                easeBackThisFrame = true;
            }
        }

        private void ResetLookDirection()
        {
            if (HeadOfDriver == null)
            {
                return;
            }

            // Snaps instantly, with no easing.
            HeadOfDriver.localRotation = startRotation;
        }

        public void DoJumpingAnimation()
        {
        }

        public void DoHitEnemyAnimation()
        {
            TriggerAnimation(EnemyHitAnimationKey);
        }

        public void DoUseItemAnimation()
        {
        }

        public void DoDamagedByItemAnimation()
        {
            TriggerAnimation(DamagedByItemAnimationKey);
        }

        public void DoTurboAnimation()
        {
            TriggerAnimation(TurboAnimationKey);
        }

        public void DoIdleOffKartAnimation()
        {
            TriggerAnimation(IdleOffKartAnimationKey);
        }

        public void SetWonRace(bool won = true)
        {
            if (Animator == null)
            {
                return;
            }

            Animator.SetBool(WonRaceAnimationKey, won);
        }

        public void SetLostRace(bool lost = true)
        {
            if (Animator == null)
            {
                return;
            }

            Animator.SetBool(LostRaceAnimationKey, lost);
        }

        public void OnRaceFinishedResults(bool won, bool isQuickRace, IReadOnlyCollection<RaceResult> results,
            RewardMap rewardMap)
        {
            // Only won is read. Setting both bools keeps exactly one of WonRace and LostRace true.
            SetWonRace(won);
            SetLostRace(!won);
        }

        private void TriggerAnimation(string animationKey)
        {
            if (Animator == null)
            {
                return;
            }

            Animator.SetTrigger(animationKey);
        }

        /// <summary>
        /// Called externally by kart collider script
        /// </summary>
        public void LookAtOtherKart(Transform target)
        {
            // Squared distances compare the same way real ones do, without a square root.
            float distanceTarget = (target.position - Pivot.position).sqrMagnitude;
            float distanceSight = (sightTarget - Pivot.position).sqrMagnitude;

            // Keeps the nearest kart reported since the last update. Ignores a kart within 0.1
            // units of Pivot (0.01 squared).
            if (distanceTarget > distanceSight || distanceTarget < 0.01f)
            {
                return;
            }

            sightTarget = target.position;
            isSeeingAKart = true;
        }
    }
}
