/*
 * Bomb that rides with its kart while summoned. Once used, it is dropped behind, floats along the
 * track and explodes after ExplosiveBehaviour's fuse delay, or at once when a kart or item touches
 * its trigger. Every kart caught in the blast is hit, then the bomb expires.
 */
using System;
using BRIBEVEL.Kart.Client.Metagame;
using UnityEngine;

namespace BRIBEVEL.Kart.Client.Gameplay
{
    public class BombItem : BaseItem
    {
        [SerializeField] private GameObject body;

        private ExplosiveBehaviour explosiveBehaviour;
        private FloatingMovement floatMovement;
        private Collider selfCollider;
        /// <summary>
        /// Set at detonation: true when the bomb blew up while still held, so its owner is spared.
        /// </summary>
        private bool ignoreOwner = false;

        private void Awake()
        {
            selfCollider = GetComponent<Collider>();
            floatMovement = GetComponent<FloatingMovement>();
            explosiveBehaviour = GetComponent<ExplosiveBehaviour>();
            explosiveBehaviour.Exploded += OnBombExploded;
        }

        void OnDestroy()
        {
            explosiveBehaviour.Exploded -= OnBombExploded;
        }

        void OnTriggerEnter(Collider other)
        {
            if (State == ItemState.Expired) return;

            if (other.CompareTag("Kart") || other.CompareTag("Item"))
            {
                // Cancels the pending fuse coroutine so the bomb does not explode a second time.
                StopAllCoroutines();
                // The contacted item is expired too, unless its object's name starts with
                // BlueShell.
                if (other.CompareTag("Item") && !other.GetComponent<BaseItem>().name.StartsWith("BlueShell"))
                {
                    other.GetComponent<BaseItem>().Expire();
                }

                ignoreOwner = State == ItemState.Summoned;
                explosiveBehaviour.ExecuteExplosion();
            }
        }

        private void OnBombExploded(Collider[] collidersAffected)
        {
            foreach (var kartCollider in collidersAffected)
            {
                var kartItem = kartCollider.GetComponentInParent<KartItem>();
                // Colliders without a KartItem parent are skipped.
                if (kartItem && (!ignoreOwner || kartItem != Owner)) HitKart(kartItem);
            }

            Expire();
        }

        protected override void SummonImpl()
        {
            floatMovement.enabled = false;
            body.SetActive(true);
            selfCollider.enabled = true;
            floatMovement.enabled = false;
        }

        private void FixedUpdate()
        {
            LateFixedUpdate();
        }

        protected override void UseImpl(Transform parent)
        {
            // The offset of 2.5 behind is set while still parented, so detaching keeps that world
            // position behind the parent.
            transform.localPosition = -2.5f * Vector3.forward;
            transform.SetParent(null);

            floatMovement.enabled = true;

            StartCoroutine(explosiveBehaviour.StartExplosion());
        }

        /// <summary>
        /// Disabling the collider stops further trigger contacts during the 1.5 s before
        /// deactivation.
        /// </summary>
        protected override void ExpireImpl()
        {
            transform.SetParent(null);
            body.SetActive(false);
            selfCollider.enabled = false;
            floatMovement.enabled = false;
        }
    }
}
