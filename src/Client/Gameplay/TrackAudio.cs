/*
 * Plays a track's audio in step with the RaceController found at Start. The intro clip plays
 * first. When the countdown starts, three low beeps play one second apart, a high beep at 3 s and
 * the looping track song at 3.5 s. At the finish, a finish-line effect plays with a looping win or
 * lose song, after which raceEnded makes PlayClip ignore every later request, including item
 * rolls.
 */
using System.Collections;
using UnityEngine;

namespace BRIBEVEL.Kart.Client.Gameplay
{
    public class TrackAudio : MonoBehaviour
    {
        private RaceController raceController;

        [Header("Sound Sources")]
        [SerializeField]
        private AudioSource backgroundSource;

        [SerializeField]
        private AudioSource additionalSource;

        [Header("Sound Clips")]
        [SerializeField]
        private AudioClip trackIntroduction;

        [SerializeField]
        private AudioClip countdownLow;

        [SerializeField]
        private AudioClip countdownHigh;

        [SerializeField]
        private AudioClip trackSong;

        [SerializeField]
        private AudioClip finishLine;

        [SerializeField]
        private AudioClip winSong;

        [SerializeField]
        private AudioClip loseSong;

        [SerializeField]
        private AudioClip itemRoll;

        private bool raceEnded;

        private void Start()
        {
            // Expects a RaceController to exist when Start runs; otherwise FindObjectOfType
            // returns null and the subscriptions throw.
            raceController = FindObjectOfType<RaceController>();

            raceController.RaceCountdownStarted += StartAudioClips;
            raceController.RaceFinished += PlayFinishLine;

            StartCoroutine(PlayClipInTime(0f, trackIntroduction, .6f, false, backgroundSource));
        }

        private void StartAudioClips()
        {
            // Cancels any delayed clip that is still pending, such as an intro that has not
            // started yet.
            StopAllCoroutines();

            StartCoroutine(PlayClipInTime(0f, countdownLow, 1f, false, backgroundSource));
            StartCoroutine(PlayClipInTime(1f, countdownLow, 1f, false, backgroundSource));
            StartCoroutine(PlayClipInTime(2f, countdownLow, 1f, false, backgroundSource));
            StartCoroutine(PlayClipInTime(3f, countdownHigh, 1f, false, backgroundSource));

            StartCoroutine(PlayClipInTime(3.5f, trackSong, .6f, true, backgroundSource));
        }

        private void PlayFinishLine(bool playerWon)
        {
            PlayClip(finishLine, false, additionalSource);
            PlayClip(playerWon ? winSong : loseSong, true, backgroundSource);
            // The result song starts 5 seconds into its clip. raceEnded is set only after both
            // clips have been started, so both still play.
            backgroundSource.time = 5;
            raceEnded = true;
        }

        public void PlayItemRoll()
        {
            PlayClip(itemRoll, false, additionalSource);
        }

        private IEnumerator PlayClipInTime(float time, AudioClip clip, float volume, bool loop, AudioSource audioSource)
        {
            yield return new WaitForSeconds(time);

            // The volume on the shared source is set only when the delay ends, so each delayed
            // clip applies its own volume at play time.
            audioSource.volume = volume;

            PlayClip(clip, loop, audioSource);
        }

        private void PlayClip(AudioClip clip, bool loop, AudioSource audioSource)
        {
            if (raceEnded)
            {
                return;
            }

            audioSource.enabled = true;
            audioSource.loop = loop;

            if (audioSource != clip)
            {
                audioSource.clip = clip;
            }

            audioSource.Play();
        }

        private void Stop(AudioSource audioSource)
        {
            audioSource.enabled = false;
            audioSource.Stop();
        }

        public void PauseTrack()
        {
            backgroundSource.Pause();
        }

        public void UnPauseTrack()
        {
            backgroundSource.UnPause();
        }
    }
}
