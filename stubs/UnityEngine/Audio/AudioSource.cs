// Stand-in for UnityEngine.AudioSource and AudioClip (Unity 2018/2019): no sound; the source holds its clip and play state.
namespace UnityEngine
{
    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        bool playing;
        bool paused;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public float time { get; set; }
        public bool isPlaying => playing && !paused;

        public void Play()
        {
            playing = clip != null;
            paused = false;
        }

        public void PlayDelayed(float delay) { Play(); }
        public void Stop() { playing = false; paused = false; }
        public void Pause() { paused = true; }
        public void UnPause() { paused = false; }

        // A one-shot plays over the source without changing its clip or state.
        public void PlayOneShot(AudioClip clip) { }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
    }
}
