/*
 * Shared behaviour for shell projectiles. Summoning shrinks the shell to half scale beside the
 * kart with ground following off, SetupShell launches it from in front of the kart with trail
 * effects, and ExpireImpl swaps the trail for explosion effects. OnCollisionEnter sorts contacts
 * into obstacle, item and kart hits and forwards them to the abstract handlers each subclass
 * defines. Loss of ground in FloatingMovement reaches OnGroundNotFound.
 */
using System.Collections.Generic;
using DG.Tweening;
using BRIBEVEL.Kart.Client.Metagame;
using UnityEngine;

namespace BRIBEVEL.Kart.Client.Gameplay
{
    public abstract class ShellItem : BaseItem
    {
        [SerializeField] private GameObject body;
        [SerializeField] private AudioSource trailAudio;
        [SerializeField] private AudioSource explosionAudio;
        [SerializeField] private List<ParticleSystem> trailFx;
        [SerializeField] private List<ParticleSystem> explosionFx;
        /// <summary>
        /// Travel speed in units per second, used by subclass movement.
        /// </summary>
        [SerializeField] protected float impulseMultiplier;

        private const float summonedScale = 0.5f;

        protected KartItem Target;
        protected FloatingMovement FloatMovement;
        protected Collider SelfCollider;

        protected abstract void OnKartCollision(KartItem kartHit);
        protected abstract void OnItemCollision(BaseItem itemHit);
        protected abstract void OnObstacleFound(Vector3 hitNormal);
        protected abstract void OnGroundNotFound();

        protected void Awake()
        {
            SelfCollider = GetComponent<Collider>();
            FloatMovement = GetComponent<FloatingMovement>();
            FloatMovement.GroundNotFound += OnGroundNotFound;
        }

        protected void OnDestroy()
        {
            FloatMovement.GroundNotFound -= OnGroundNotFound;
        }

        protected override void SummonImpl()
        {
            RotateSpeed = 0;
            transform.localScale = new Vector3(summonedScale, summonedScale, summonedScale);
            body.SetActive(true);
            // An orbiting shell's body faces -right; otherwise it faces forward.
            body.transform.forward = OrbitSpeed > 0 ? -transform.right : transform.forward;
            SelfCollider.enabled = true;
            FloatMovement.enabled = false;
            StopParticles(trailFx);
            StopParticles(explosionFx);
            // Clearing Target stops a reused shell from carrying a previous target.
            Target = null;
        }

        protected override void ExpireImpl()
        {
            // Clears the targeted flag that HomingShellItem set at launch.
            if (Target)
            {
                Target.GameplayKart.SetTargeted(false, this.ItemData);
            }
            
            trailAudio.Stop();
            explosionAudio.Play();
            
            transform.SetParent(null);
            body.SetActive(false);
            SelfCollider.enabled = false;

            StopParticles(trailFx);
            StartParticles(explosionFx);
        }

        /// <summary>
        /// Must be called while still parented: the offset of 2.5 ahead and 1 up is relative to
        /// that parent, and detaching keeps the world position. The shell then grows from summoned
        /// scale to full size over 0.5 s.
        /// </summary>
        protected virtual void SetupShell(Transform parent, KartItem targetKart)
        {
            transform.forward = parent.forward;
            transform.localPosition = 2.5f * Vector3.forward + 1.0f * Vector3.up;
            transform.SetParent(null);

            transform.DOScale(Vector3.one, 0.5f);

            body.transform.forward = transform.forward;

            Target = targetKart;

            FloatMovement.enabled = true;
            trailAudio.Play();
            StartParticles(trailFx);
        }

        private static void StartParticles(IEnumerable<ParticleSystem> particles)
        {
            foreach (var particle in particles)
            {
                particle.gameObject.SetActive(true);
                particle.Play();
            }
        }

        private static void StopParticles(IEnumerable<ParticleSystem> particles)
        {
            // Stops emission only; the GameObjects stay active.
            foreach (var particle in particles)
            {
                particle.Stop();
            }
        }

        private void OnCollisionEnter(Collision other)
        {
            // Several of the branches below can fire for one contact.
            if (State == ItemState.Expired) return;

            // Obstacles count only after launch; the first contact's normal drives the bounce or
            // expiry.
            if (State == ItemState.Used && other.collider.gameObject.layer == LayerMask.NameToLayer("Obstacle"))
            {
                OnObstacleFound(other.contacts[0].normal);
            }

            if (other.collider.gameObject.CompareTag("Item"))
            {
                // Handlers receive null when the tagged object has no BaseItem.
                var itemHit = other.collider.GetComponent<BaseItem>();
                OnItemCollision(itemHit);
            }

            if (other.collider.gameObject.CompareTag("Kart"))
            {
                var kartHit = other.collider.GetComponentInParent<KartItem>();
                // While summoned, contact with the owner's kart is ignored. After launch every
                // kart reaches the handler, which decides about the owner.
                if (State == ItemState.Used || kartHit != Owner)
                {
                    OnKartCollision(kartHit);
                }
            }
        }
    }
}
