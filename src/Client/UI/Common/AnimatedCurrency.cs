/*
 * Plays either a show sound or a movement sound through one shared AudioSource; each call swaps
 * the clip, so starting one sound cuts off the one playing.
 */
using UnityEngine;

namespace BRIBEVEL.Kart.Client.UI.Common
{
    public class AnimatedCurrency : MonoBehaviour
    {
        [SerializeField]
        private AudioSource audioSource;
        [SerializeField]
        private AudioClip showClip;
        [SerializeField]
        private AudioClip movementClip;

        public void PlayShowAudio()
        {
            audioSource.clip = showClip;
            audioSource.Play();
        }

        public void PlayMovementClip()
        {
            audioSource.clip = movementClip;
            audioSource.Play();
        }
    }
}
