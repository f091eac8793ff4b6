// Stand-in for UnityEngine.ParticleSystem (Unity 2018/2019): no particles; it holds its play state, and its child systems with it.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play() { Play(true); }
        public void Play(bool withChildren) { SetPlaying(true, withChildren); }
        public void Stop() { SetPlaying(false, true); }

        void SetPlaying(bool value, bool withChildren)
        {
            isPlaying = value;
            if (!withChildren) return;
            foreach (Transform child in transform)
            {
                foreach (var system in child.GetComponentsInChildren<ParticleSystem>()) system.isPlaying = value;
            }
        }
    }
}
