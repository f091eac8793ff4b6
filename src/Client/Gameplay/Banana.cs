/*
 * Runs a banana item through its life on a kart. It is summoned small and held, then dropped
 * behind the kart to float, then expired with an explosion effect. BaseItem tracks the state and
 * calls SummonImpl, UseImpl and ExpireImpl, which switch the body, collider, floating movement and
 * effects. OnTriggerEnter reads that state to decide what a collision does.
 */
using UnityEngine;
using DG.Tweening;

namespace BRIBEVEL.Kart.Client.Gameplay
{
    /// <summary>
    /// Banana item
    /// </summary>
    public class Banana : BaseItem
    {
        [SerializeField]
        private GameObject body;
        [SerializeField]
        private ParticleSystem fx;
        [SerializeField]
        private AudioSource audioSource;
        [SerializeField]
        private AudioSource explosionAudio;

        private FloatingMovement floatMovement;
        
        private Collider selfCollider;

        void Awake()
        {
            selfCollider = GetComponent<Collider>();
            floatMovement = GetComponent<FloatingMovement>();
        }

        void OnTriggerEnter(Collider other)
        {
            if (State == ItemState.Expired)
            {
                return;
            }

            if (other.CompareTag("Kart"))
            {
                var kartItem = other.GetComponentInParent<KartItem>();
                // A held banana only hits karts other than its owner, so the owner's own collider
                // never sets it off. Once used, it hits any kart, the owner included.
                if (State == ItemState.Used || kartItem != Owner)
                {
                    HitKart(kartItem);
                    Expire();
                }
            }
            else if (other.CompareTag("Item"))
            {
                var item = other.GetComponent<BaseItem>();

                if (item == null || ShouldNotCollideWithItem(item))
                {
                    return;
                }

                // Colliding items are expired along with the banana, except those whose object
                // name starts with BlueShell, which survive. The banana expires either way.
                if (!item.name.StartsWith("BlueShell"))
                {
                    item.Expire();
                }

                Expire();
            }
        }

        private void FixedUpdate()
        {
            LateFixedUpdate();
        }

        protected override void SummonImpl()
        {
            transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
            body.SetActive(true);
            fx.gameObject.SetActive(false);
            selfCollider.enabled = true;
            floatMovement.enabled = false;
        }

        protected override void UseImpl(Transform parent)
        {
            transform.DOScale(Vector3.one, 0.5f);
            // Set 2.5 units back on the parent's local z axis before detaching. SetParent(null)
            // keeps the world position, so the banana stays behind the kart.
            transform.localPosition = - 2.5f * Vector3.forward; 
            transform.SetParent(null);
            audioSource.Play();
            floatMovement.enabled = true;
        }

        protected override void ExpireImpl()
        {
            explosionAudio.Play();
            transform.SetParent(null);
            body.SetActive(false);
            selfCollider.enabled = false;
            floatMovement.enabled = false;
            fx.gameObject.SetActive(true);
            fx.Play();
        }
    }
}
