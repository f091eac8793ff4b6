/*
 * Plays menu music and UI sound effects through the AudioComponent handed to Initialize. The
 * single instance is created on first access of Instance, and Initialize must run before any play
 * call, since each one reads the component's fields.
 */
using UnityEngine;

namespace BRIBEVEL.Kart.Client.UI.Framework
{
    public class AudioManager
    {
        private AudioComponent audioComponent;

        #region SINGLETON
        private static AudioManager instance;

        private AudioManager()
        {
        }

        public static AudioManager Instance => instance ?? (instance = new AudioManager());

        public void Initialize(AudioComponent component)
        {
            audioComponent = component;
        }
        #endregion
        
        /// <summary>
        /// Gameplay stops and disables the music source; every other state, None included, switches
        /// to the main menu track.
        /// </summary>
        public void PlayMusicForScene(SceneContext.State state)
        {
            if (state == SceneContext.State.Gameplay)
            {
                audioComponent.MusicAudioSource.Stop();
                audioComponent.MusicAudioSource.enabled = false;
                return;
            }
            ChangeMusicAudioClip(audioComponent.MainMenuBackgroundMusic);
        }

        private void ChangeMusicAudioClip(AudioClip newClip)
        {
            // Skips the restart when the same clip is already playing, so moving between menu
            // screens keeps the music running.
            if (newClip != null && newClip.Equals(audioComponent.MusicAudioSource.clip) && audioComponent.MusicAudioSource.isPlaying)
            {
                return;
            }

            audioComponent.MusicAudioSource.enabled = true;
            audioComponent.MusicAudioSource.Stop();
            audioComponent.MusicAudioSource.clip = newClip;
            audioComponent.MusicAudioSource.Play();
        }

        public void PlayButtonClick()
        {
            // Effects play through the music source with PlayOneShot, layered over the current
            // clip instead of replacing it.
            audioComponent.MusicAudioSource.PlayOneShot(audioComponent.ButtonClick);
        }

        public void PlayBackButtonClick()
        {
            audioComponent.MusicAudioSource.PlayOneShot(audioComponent.BackButtonClick);
        }

        public void PlayShowPopup()
        {
            audioComponent.MusicAudioSource.PlayOneShot(audioComponent.PopupShow);
        }

        public void PlayClosePopup()
        {
            audioComponent.MusicAudioSource.PlayOneShot(audioComponent.PopupClose);
        }
    }
}
