/*
 * Plays the kart's sound layers: an engine model fed each frame with an RPM derived from smoothed
 * speed and start-turbo RPM, one-shot turbo and collision clips, turbo loops, and tire surface
 * sounds. Public methods work through currentAudioSource: each first points it at a source and
 * then calls PlayClip or StopClip, which act on whatever it holds, so that assignment must come
 * first. The turbo loop sources get their clips in Start and are switched by enabling and
 * disabling them. The heavy loop is also disabled by a countdown in Update.
 */
using UnityEngine;

namespace BRIBEVEL.Kart.Client.Gameplay
{
    public class KartAudio : MonoBehaviour
    {
        [Header("Audio Layers")]
        [SerializeField]
        private AudioSource collisionSource;

        [SerializeField]
        private AudioSource turboLoopSource;

        [SerializeField]
        private AudioSource turboHeavySource;

        [SerializeField]
        private AudioSource engineBlowSource;

        [SerializeField]
        private AudioSource tiresSource;
        [SerializeField]
        private AudioSource starEffect;

        [Header("Collision")]
        [SerializeField]
        private AudioClip collision;

        [Header("Engine")]
        [SerializeField]
        private AudioClip turboChargeLight;

        [SerializeField]
        private AudioClip turboChargeRegular;

        [SerializeField]
        private AudioClip turboChargeHeavy;

        [SerializeField]
        private AudioClip turboRegularStart;

        [SerializeField]
        private AudioClip turboRegularLoop;

        [SerializeField]
        private AudioClip turboRegularEnd;

        [SerializeField]
        private AudioClip turboHeavyStart;

        [SerializeField]
        private AudioClip turboHeavyLoop;

        [Header("Tires")]
        [SerializeField]
        private AudioClip mudTires;

        [SerializeField]
        private AudioClip skidAsphaltTires;

        [SerializeField]
        private AudioClip skidDirtTires;

        [SerializeField]
        private AudioClip standardTires;

        [SerializeField]
        private AudioClip turnTires;
        
        [Header("RealisticEngineSound")]
        [SerializeField]
        private RealisticEngineSound_mobile realisticEngineSound;

        /// <summary>
        /// Source that the next PlayClip or StopClip acts on. It stays pointed at whichever source
        /// the last public call chose.
        /// </summary>
        private AudioSource currentAudioSource;
        private GameplayKart gameplayKart;
        /// <summary>
        /// Seconds left before Update disables the heavy turbo loop; 0 means no countdown is
        /// running.
        /// </summary>
        private float heavyDuration = 0f;
        private const float rpmMultiplier = 0.85f;
        private const float minRpm = 6500f;
        private const float maxRpm = 20000f;
        private float soundSpeed = 0f;
        private StartTurbo startTurbo;

        private void Start()
        {
            // Update reads Speed, PhysicsAttributes and StartTurbo through these references, so
            // both lookups must succeed here.
            gameplayKart = transform.GetComponentInParent<GameplayKart>();
            startTurbo = gameplayKart.GetComponent<StartTurbo>();
            turboLoopSource.clip = turboRegularLoop;
            turboLoopSource.enabled = false;
            turboHeavySource.clip = turboHeavyLoop;
            turboHeavySource.enabled = false;
            realisticEngineSound.maxRPMLimit = maxRpm;
        }

        private void Update()
        {
            // Smoothed speed moves 10% of the gap per frame, so the RPM changes gently.
            soundSpeed = Mathf.Lerp(soundSpeed, gameplayKart.Speed, 0.1f);
            // Example: at top speed with no start turbo, 1 * 0.85 * 13500 + 6500 gives 17975 RPM.
            // When stopped it rests at 6500, and start-turbo RPM adds on top of that.
            realisticEngineSound.engineCurrentRPM = (soundSpeed / gameplayKart.PhysicsAttributes.Get().TopSpeed * rpmMultiplier * 13500f) + (startTurbo.CurrentRpm * rpmMultiplier * 13500f) + minRpm;
            if (heavyDuration > 0f)
            {
                heavyDuration -= Time.deltaTime;
                // Crossing below zero disables the heavy loop and clears the timer, so this runs
                // only once per countdown.
                if (heavyDuration < 0f)
                {
                    turboHeavySource.enabled = false;
                    heavyDuration = 0f;
                }
            }
        }

        private void PlayClip(AudioClip clip)
        {
            // The same clip already playing is left alone, so repeated calls from per-frame code
            // don't restart it.
            if (currentAudioSource.clip != clip || !currentAudioSource.isPlaying)
            {
                // A disabled AudioSource won't play in Unity, so it is switched on before Play.
                if (!currentAudioSource.enabled)
                {
                    currentAudioSource.enabled = true;
                    currentAudioSource.clip = clip;
                    currentAudioSource.Play();
                    return;
                }

                currentAudioSource.Stop();
                currentAudioSource.clip = clip;
                currentAudioSource.Play();
            }
            else if (!currentAudioSource.enabled)
            {
                currentAudioSource.enabled = true;
                currentAudioSource.Play();
            }
        }

        private void StopClip(AudioClip clip)
        {
            // Stops only while the source still holds this clip, so a different sound that
            // replaced it keeps playing.
            if (currentAudioSource.clip == clip)
            {
                currentAudioSource.enabled = false;
                currentAudioSource.Stop();
            }
        }

        public void PlayTurboCharge(KartPhysics.TurboType type)
        {
            currentAudioSource = engineBlowSource;
            // A type other than these three plays nothing.
            switch(type)
            {
                case KartPhysics.TurboType.Small:
                    PlayClip(turboChargeLight);
                    break;
                case KartPhysics.TurboType.Medium:
                    PlayClip(turboChargeRegular);
                    break;
                case KartPhysics.TurboType.Big:
                    PlayClip(turboChargeHeavy);
                    break;
            }
        }

        public void PlayEngineTurbo(KartPhysics.TurboType type)
        {
            currentAudioSource = engineBlowSource;

            AudioClip turboStartClip;
            if (type == KartPhysics.TurboType.Big)
            {
                turboStartClip = turboHeavyStart;
            }
            else
            {
                turboStartClip = turboRegularStart;
            }
            // Pitch varies by up to ±10% so that repeated turbos don't sound identical.
            currentAudioSource.pitch = 1f + Random.Range(-0.1f, 0.1f);
            // StopClip first forces the start clip to restart from the beginning. PlayClip alone
            // would leave an already-playing copy untouched.
            StopClip(turboStartClip);
            PlayClip(turboStartClip);

            currentAudioSource = turboLoopSource;
            currentAudioSource.pitch = 1f + Random.Range(-0.1f, 0.1f);
            // Loops are turned on only by enabling their sources; no Play call is made here.
            currentAudioSource.enabled = true;

            if (type == KartPhysics.TurboType.Big)
            {
                currentAudioSource = turboHeavySource;
                currentAudioSource.pitch = 1f + Random.Range(-0.1f, 0.1f);
                currentAudioSource.enabled = true;
                // Update disables the heavy loop after about 1.666 seconds, unless StopEngineTurbo
                // disables it first.
                heavyDuration = 1.666f;
            }
        }

        public void StopEngineTurbo()
        {
            currentAudioSource = engineBlowSource;

            // The end clip plays only if a turbo loop was running.
            if (turboLoopSource.enabled)
            {
                PlayClip(turboRegularEnd);
            }

            currentAudioSource = turboLoopSource;
            currentAudioSource.enabled = false;
            currentAudioSource = turboHeavySource;
            currentAudioSource.enabled = false;
        }

        public void PlayCollision()
        {
            currentAudioSource = collisionSource;
            // Collision pitch varies by ±20%.
            currentAudioSource.pitch = 1f + Random.Range(-0.2f, 0.2f);
            PlayClip(collision);
        }

        public void PlaySkidAsphalt()
        {
            currentAudioSource = tiresSource;
            currentAudioSource.pitch = 1f + Random.Range(-0.1f, 0.1f);
            PlayClip(skidAsphaltTires);
        }

        public void StopSkidAsphalt()
        {
            currentAudioSource = tiresSource;
            // Another tire sound that replaced the skid is left playing.
            StopClip(skidAsphaltTires);
        }

        public void PlayStar()
        {
            // Uses its own source directly and does not touch currentAudioSource.
            starEffect.Play();
        }

        public void StopStar()
        {
            starEffect.Stop();
        }

        public void PlaySkidDirt()
        {
            // Dirt skid, standard, mud and turn sounds all share tiresSource, so starting one
            // replaces whichever tire clip was playing.
            currentAudioSource = tiresSource;
            PlayClip(skidDirtTires);
        }

        public void PlayStandardTires()
        {
            currentAudioSource = tiresSource;
            PlayClip(standardTires);
        }

        public void PlayMudTires()
        {
            currentAudioSource = tiresSource;
            PlayClip(mudTires);
        }

        public void PlayTurnTires()
        {
            currentAudioSource = tiresSource;
            PlayClip(turnTires);
        }
    }
}
