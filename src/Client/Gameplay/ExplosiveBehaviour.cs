/*
 * Explosion shared by bombs and blue shells. It finds colliders on the Kart layer within a radius,
 * plays sound and particles, and hands the colliders to Exploded subscribers, who decide the
 * damage.
 */
using System;
using System.Collections;
using UnityEngine;

namespace BRIBEVEL.Kart.Client.Gameplay
{
    public class ExplosiveBehaviour : MonoBehaviour
    {
        public event Action<Collider[]> Exploded = null;

        [SerializeField] private ParticleSystem fx;
        [SerializeField] private AudioSource explosionAudio;
        [SerializeField] private float explosionRadius;
        [SerializeField] private float explosionDelayInMillis;

        public IEnumerator StartExplosion()
        {
            // The delay is set in milliseconds, so 1500 waits 1.5 s.
            yield return new WaitForSeconds(explosionDelayInMillis / 1000);
            ExecuteExplosion();
        }

        public void ExecuteExplosion()
        {
            // The result may be empty; subscribers still receive it.
            var collidersAffected =
                Physics.OverlapSphere(transform.position, explosionRadius, LayerMask.GetMask("Kart"));

            explosionAudio.Play();

            fx.gameObject.SetActive(true);
            fx.Play();

            Exploded?.Invoke(collidersAffected);
        }
    }
}
