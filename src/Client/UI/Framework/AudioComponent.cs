/*
 * Holds the music source and the clips that AudioManager plays, assigned on a scene object.
 */
using UnityEngine;

namespace BRIBEVEL.Kart.Client.UI.Framework
{
    public class AudioComponent : MonoBehaviour
    {
        public AudioSource MusicAudioSource;

        public AudioClip MainMenuBackgroundMusic;

        public AudioClip ButtonClick;
        public AudioClip BackButtonClick;
        public AudioClip PopupShow;
        public AudioClip PopupClose;
    }
}
