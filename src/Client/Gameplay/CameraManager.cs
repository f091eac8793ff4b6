/*
 * Runs the race camera. An intro fly-through cuts between preset transforms, widening the field of
 * view at each one, then enables the Cinemachine brain and raises IntroductionFinished. During the
 * race, the virtual camera's field of view eases toward a target chosen by turbo level, Perlin
 * noise shakes it off road, and the gliding state changes the transposer binding. The easing runs
 * only while the brain is enabled, which FinishCameraRoll turns on.
 */
using System;
using System.Collections.Generic;
using Cinemachine;
using UnityEngine;

namespace BRIBEVEL.Kart.Client.Gameplay
{
    public class CameraManager : MonoBehaviour
    {
        private CinemachineBrain CameraBrain { get; set; }

        [SerializeField] private List<Transform> cameraPositions;
        [SerializeField] private Camera gameCamera;
        [SerializeField] private float finalFov;

        [SerializeField] public CinemachineVirtualCamera GameplayLookCamera;
        [SerializeField] public CinemachineVirtualCamera EndGameLookCamera;

        public event Action IntroductionFinished;

        private float initialFov;
        private float targetFov;

        /// <summary>
        /// Field-of-view angles in degrees for normal driving and the turbo levels.
        /// </summary>
        private const float defaultFov = 45f;
        private const float minTurboFov = 53f;
        private const float mediumTurboFov = 62f;
        private const float maxTurboFov = 69.8f;

        private CinemachineBasicMultiChannelPerlin noiseChannel;
        private ParticleSystem confettiParticles;
        private Coroutine cameraRollCoroutine;

        /// <summary>
        /// The confetti particle system must be a child of the camera; it stays stopped until
        /// ActivateConfetti.
        /// </summary>
        private void Start()
        {
            CameraBrain = gameCamera.GetComponent<CinemachineBrain>();

            noiseChannel = GameplayLookCamera.GetCinemachineComponent<CinemachineBasicMultiChannelPerlin>();
            targetFov = defaultFov;
            confettiParticles = gameCamera.transform.GetComponentInChildren<ParticleSystem>();
            confettiParticles.Stop();
        }

        /// <summary>
        /// Shake frequency follows speed, for example a ratio of 0.5 gives 2. It is 0 during turbo,
        /// and nothing changes while gliding.
        /// </summary>
        public void OnKartIsOffRoad(float speedRatio, bool hasTurbo, bool isGliderOn)
        {
            if (isGliderOn)
                return;

            noiseChannel.m_AmplitudeGain = 1;
            noiseChannel.m_FrequencyGain = hasTurbo ? 0 : speedRatio * 4;
        }

        public void OnKartOutOffRoad()
        {
            noiseChannel.m_AmplitudeGain = 0;
            noiseChannel.m_FrequencyGain = 0;
        }

        /// <summary>
        /// Coin keeps the current target, so a running turbo widening is not interrupted. Small
        /// gives 53; Vacuum, Medium, Trick and Special give 62; Big gives 69.8.
        /// </summary>
        public void OnTurboTriggered(KartPhysics.TurboType level)
        {
            switch (level)
            {
                case KartPhysics.TurboType.None:
                    targetFov = defaultFov;
                    break;
                case KartPhysics.TurboType.Vacuum:
                    targetFov = mediumTurboFov;
                    break;
                case KartPhysics.TurboType.Small:
                    targetFov = minTurboFov;
                    break;
                case KartPhysics.TurboType.Medium:
                    targetFov = mediumTurboFov;
                    break;
                case KartPhysics.TurboType.Trick:
                    targetFov = mediumTurboFov;
                    break;
                case KartPhysics.TurboType.Special:
                    targetFov = mediumTurboFov;
                    break;
                case KartPhysics.TurboType.Big:
                    targetFov = maxTurboFov;
                    break;
                case KartPhysics.TurboType.Coin:
                    break;
                default:
                    targetFov = defaultFov;
                    break;
            }
        }

        public void OnTurboOff()
        {
            targetFov = defaultFov;
        }

        public void OnGliderTriggered(bool isGliderOn)
        {
            // World-up binding keeps the camera level while gliding instead of following the
            // kart's tilt.
            CinemachineTransposer.BindingMode bindingMode = isGliderOn
                ? CinemachineTransposer.BindingMode.LockToTargetWithWorldUp
                : CinemachineTransposer.BindingMode.LockToTarget;

            GameplayLookCamera.GetCinemachineComponent<CinemachineTransposer>().m_BindingMode = bindingMode;
            EndGameLookCamera.GetCinemachineComponent<CinemachineTransposer>().m_BindingMode = bindingMode;
        }

        private void Update()
        {
            if (!CameraBrain.enabled)
                return;

            DoTurboFoVEffect();
        }

        private void DoTurboFoVEffect()
        {
            // Each frame closes 5% of the remaining gap, so the speed depends on frame rate; from
            // 45 toward 62, the first frame reaches 45.85.
            GameplayLookCamera.m_Lens.FieldOfView = Mathf.Lerp(GameplayLookCamera.m_Lens.FieldOfView, targetFov, 0.05f);
        }

        #region Introduction

        public void StartIntroductionCameraRoll()
        {
            cameraRollCoroutine = StartCoroutine(DoCameraRoll());
        }

        /// <summary>
        /// Also finishes if no roll was started, so IntroductionFinished is raised in either case.
        /// </summary>
        public void ForceFinishIntroduction()
        {
            if (cameraRollCoroutine != null)
                StopCoroutine(cameraRollCoroutine);
            FinishCameraRoll();
        }

        /// <summary>
        /// For each preset, the camera jumps to it and widens from the starting field of view to
        /// finalFov at a third of that span per second, so each shot lasts about 3 s. The field of
        /// view is then restored.
        /// </summary>
        private System.Collections.IEnumerator DoCameraRoll()
        {
            initialFov = gameCamera.fieldOfView;

            foreach (var cameraTransform in cameraPositions)
            {
                gameCamera.fieldOfView = initialFov;
                gameCamera.transform.position = cameraTransform.position;
                gameCamera.transform.rotation = cameraTransform.rotation;
                gameCamera.fieldOfView = initialFov;

                while (gameCamera.fieldOfView < finalFov)
                {
                    yield return new WaitForEndOfFrame();
                    gameCamera.fieldOfView += (finalFov - initialFov) * Time.deltaTime * 0.33f;
                }

                gameCamera.fieldOfView = initialFov;
            }


            FinishCameraRoll();
        }

        /// <summary>
        /// Enabling the brain starts the turbo easing in Update. The lens is reset afterwards so
        /// that easing starts from 45.
        /// </summary>
        private void FinishCameraRoll()
        {
            gameCamera.fieldOfView = initialFov;

            if (CameraBrain != null)
                CameraBrain.enabled = true;

            IntroductionFinished?.Invoke();
            GameplayLookCamera.m_Lens.FieldOfView = defaultFov;
        }

        #endregion
        
        public void ActivateConfetti()
        {
            confettiParticles.Play();
        }
    }
}
