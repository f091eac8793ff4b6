/*
 * Restarts the sibling AudioSource so that playback begins fastForwardTime seconds into the clip
 * (2 by default) rather than at its start.
 */
using UnityEngine;

namespace BRIBEVEL.Kart.Client.UI.MainMenu
{
    public class AudioTweak : MonoBehaviour
    {
        [SerializeField] private float fastForwardTime = 2;

        private AudioSource audioSource;

        void Start()
        {
            audioSource = GetComponent<AudioSource>();
            audioSource.Stop();
            audioSource.time = fastForwardTime;
            audioSource.Play();
        }
    }
}
