/*
 * Base for pickups that karts collect through a trigger. A derived class supplies CollectItem,
 * while this class plays the pickup sound and particles, hides the meshes and, when RespawnTime is
 * positive, shows them again after that many seconds. Only the renderers are switched, so the
 * collider keeps firing and isThisActive is what blocks a second collection while hidden.
 */
using UnityEngine;
using System.Collections;

namespace BRIBEVEL.Kart.Client.Gameplay
{
    /// <summary>
    /// Object to be collect by the racers
    /// can disappear for a while (RespawnTime seconds) and spawn again
    /// </summary>
    public abstract class RenewableCollectible : MonoBehaviour
    {
        private bool isThisActive = true;

        public float RespawnTime;

        private AudioSource audioComp;

        private MeshRenderer[] renderers;

        private ParticleSystem[] particles;

        protected abstract void CollectItem(Collider collector);

        void Awake()
        {
            audioComp = GetComponent<AudioSource>();

            renderers = GetComponentsInChildren<MeshRenderer>();

            particles = GetComponentsInChildren<ParticleSystem>();
            // Particles start hidden and are only shown on collection.
            foreach (ParticleSystem particle in particles)
            {
                particle.gameObject.SetActive(false);
            }
        }

        void OnTriggerEnter(Collider other)
        {
            if (!isThisActive)
            {
                return;
            }

            if (!other.CompareTag("Kart"))
            {
                return;
            }

            CollectItem(other);

            // The AudioSource is enabled before Play, because a disabled source does not play.
            audioComp.enabled = true;
            audioComp.Play();

            foreach (ParticleSystem particle in particles)
            {
                particle.gameObject.SetActive(true);
                particle.Play();
            }

            SetInteractable(false);

            // With RespawnTime at zero or less, the collectible stays hidden until Reset is
            // called.
            if (RespawnTime > 0)
            {
                StartCoroutine(ReEnable());
            }
        }

        IEnumerator ReEnable()
        {
            yield return new WaitForSeconds(RespawnTime);
            SetInteractable(true);
        }

        void SetInteractable(bool status)
        {
            isThisActive = status;
            foreach (MeshRenderer mr in renderers)
            {
                mr.enabled = status;
            }
        }

        public void Disappear(float time)
        {
            StartCoroutine(DoDisappear(time));
        }

        /// <summary>
        /// After the delay this turns the whole GameObject off rather than just hiding it, which
        /// also stops its triggers.
        /// </summary>
        private IEnumerator DoDisappear(float time)
        {
            yield return new WaitForSeconds(time);
            gameObject.SetActive(false);
        }

        public void Reset()
        {
            SetInteractable(true);
        }
    }
}
