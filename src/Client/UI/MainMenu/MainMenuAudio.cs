/*
 * Plays main menu sound effects through one AudioSource found on the same GameObject, with one
 * public method per clip.
 */
using UnityEngine;

namespace BRIBEVEL.Kart.Client.UI.MainMenu {
    public class MainMenuAudio : MonoBehaviour {
        private AudioSource audioSource;

        [Header("Sound Clips")]
        [SerializeField] private AudioClip buttonPress;
        [SerializeField] private AudioClip rankUp;
        [SerializeField] private AudioClip error;
        [SerializeField] private AudioClip startRace;

        private void Start() {
            audioSource = GetComponent<AudioSource>();
        }

        public void PlayButton() {
            PlayClip(buttonPress);
        }

        public void PlayRankUp() {
            PlayClip(rankUp);
        }

        public void PlayError() {
            PlayClip(error);
        }

        public void PlayStartRace() {
            PlayClip(startRace);
        }

        /// <summary>
        /// Re-enables the source before playing. audioSource is only assigned in Start, so these
        /// calls rely on Start having run first.
        /// </summary>
        private void PlayClip(AudioClip clip) {
            audioSource.enabled = true;

            if (audioSource != clip) {
                audioSource.clip = clip;
            }

            audioSource.Play();
        }

        private void Stop() {
            audioSource.enabled = false;
            audioSource.Stop();
        }
    }
}
