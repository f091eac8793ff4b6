/*
 * Charges a start-boost value, CurrentRpm, while the accelerate input is held, and turns its level
 * into a turbo when SetActive(false) is called. Update moves CurrentRpm each frame and keeps it
 * within fixed bounds, TurboLevel maps it to a turbo type, and the particles follow each level
 * change.
 */
using UnityEngine;

namespace BRIBEVEL.Kart.Client.Gameplay
{
    public class StartTurbo : MonoBehaviour
    {
        private KartPhysics kartPhysics;
        private KartVisuals kartVisuals;
        private KartMetricsBehaviour metrics;

        private float acceleration = 0.59183675f;
        
        public float CurrentRpm { get; private set; }

        const float smallShake = 1f / 12.25f;
        const float bigShake = 0.9319728f;
        const float tutorialShake = 0.8367347f;

        public bool TutorialMode { private get; set; }
        public bool HoldingAccelerate { private get; set; }

        // Valores máximos de rpm de cada nivel
        const float lvl1Limit = 0.14285715f;
        const float lvl2Limit = 0.59183675f;
        const float lvl3Limit = 0.76870745f;
        const float lvl4Limit = 0.8503401f;

        /// <summary>
        /// Below lvl1Limit the level is None, then Small, Medium and Big up to lvl4Limit; at or
        /// above lvl4Limit it returns None again.
        /// </summary>
        public KartPhysics.TurboType TurboLevel
        {
            get
            {
                if (CurrentRpm < lvl1Limit) return KartPhysics.TurboType.None;
                if (CurrentRpm < lvl2Limit) return KartPhysics.TurboType.Small;
                if (CurrentRpm < lvl3Limit) return KartPhysics.TurboType.Medium;
                if (CurrentRpm < lvl4Limit) return KartPhysics.TurboType.Big;

                return KartPhysics.TurboType.None;
            }
        }

        KartPhysics.TurboType lastTurboLevel;

        private void Awake()
        {
            kartPhysics = GetComponent<KartPhysics>();
            kartVisuals = GetComponent<KartVisuals>();
            metrics = GetComponent<KartMetricsBehaviour>();
        }

        /// <summary>
        /// Must be called after Awake, which caches the components used here. Deactivating grants
        /// the turbo for the current level, records the final CurrentRpm in the metrics, and resets
        /// the charge and particles.
        /// </summary>
        public void SetActive(bool active)
        {
            enabled = active;
            kartPhysics.OnStartTurbo = active;

            //Recebe o turbo ao sair do StartTurbo
            if (!active)
            {
                kartPhysics.AddStartTurbo(TurboLevel);
                metrics.Gameplay.StartTurboLevel = CurrentRpm;
                lastTurboLevel = KartPhysics.TurboType.None;
                CurrentRpm = 0f;
                kartVisuals.PlayStartTurboParticles(KartPhysics.TurboType.None);
            }
        }

        /// <summary>
        /// With the default acceleration, holding for one second from smallShake (about 0.082)
        /// reaches about 0.67, which is Medium. Releasing drains at 30% of the fill rate.
        /// </summary>
        void Update()
        {

            if (HoldingAccelerate)
            {
                CurrentRpm += acceleration * Time.deltaTime;
            }
            // Diminui o rpm quando não está a segurar o botão de acelerar
            else
            {
                CurrentRpm -= (acceleration * 0.3f) * Time.deltaTime;
            }

            // Sistema que mantém o shake entre o nível 3 e 4
            if (TutorialMode)
            {
                CurrentRpm = CurrentRpm > lvl4Limit ? tutorialShake : CurrentRpm;
            }

            // Out-of-range values are reset rather than clamped to the edge: below 1/18 CurrentRpm
            // jumps to smallShake, and above 1 it drops to bigShake.
            if (CurrentRpm < 1 / 18f)
            {
                CurrentRpm = smallShake;
            }

            if (CurrentRpm > 1f)
            {
                CurrentRpm = bigShake;
            }

            // Drift particles are stopped only when the level changes, while the start-turbo
            // particles are refreshed every frame.
            if (TurboLevel != lastTurboLevel)
            {
                lastTurboLevel = TurboLevel;
                kartVisuals.StopDriftParticles();
            }

            kartVisuals.PlayStartTurboParticles(TurboLevel);
        }

        public void SetAcceleration(float value)
        {
            // Val original: 0.59183675f fica na aceleração mais fluida
            acceleration = value;
        }
    }
}
