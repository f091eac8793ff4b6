/*
 * Base for race items a kart holds and uses: an item is summoned beside its owner, then used, then
 * expired, and State, UsedAt and Owner carry that life cycle. Summon, Use and Expire set the
 * shared state and then call the SummonImpl, UseImpl and ExpireImpl hooks that subclasses fill in.
 * Moving subclasses call LateFixedUpdate from FixedUpdate so that LateUpdate can extrapolate the
 * Body and Effects children between physics steps. Assigning Owner switches physics collisions
 * between the item and its kart, and HitKart applies damage scaled by the owner's attack power.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BRIBEVEL.Kart.Client.Metagame;
using BRIBEVEL.Kart.Utils;
using UnityEngine;

namespace BRIBEVEL.Kart.Client.Gameplay
{
    public abstract class BaseItem : MonoBehaviour, IMultiverseLayerChangeable
    {
        private KartItem owner;

        /// <summary>
        /// Positions and Euler angles sampled at the last two fixed steps by LateFixedUpdate;
        /// LateUpdate derives a per-second velocity from their difference.
        /// </summary>
        public Vector3 previousPosition, currentPosition;
        public Vector3 previousEuler, currentEuler;

        protected ItemState State { get; private set; }
        public ItemData ItemData { protected get; set; }
        public float RotateSpeed { private get; set; }
        public float OrbitSpeed { protected get; set; }
        public Transform theItemBody, theItemEffects;

        /// <summary>
        /// Cached only when the item neither rotates nor orbits; LateUpdate uses it to apply
        /// extrapolated rotation.
        /// </summary>
        private Transform bodyTransform;
        private Vector3 theItemBodyStartPosition;
        private Vector3 theItemEffectsPosition;

        /// <summary>
        /// Items without ItemData report ItemId.None.
        /// </summary>
        public ItemId Id => ItemData?.Id ?? ItemId.None;
        public bool ExpireWithTime => ItemData.ExpireWithTime;

        /// <summary>
        /// Setting a new owner first re-enables collision with the previous owner, then disables it
        /// with the new one; assigning null only re-enables. Assigning the current owner again
        /// re-enables collision with it and returns, leaving it enabled.
        /// </summary>
        public KartItem Owner
        {
            get { return owner; }
            set
            {
                if (owner)
                {
                    SetCollisionWithParent(owner, true);
                }

                if (owner == value) return;

                owner = value;
                if (owner)
                {
                    SetCollisionWithParent(value, false);
                }
            }
        }

        /// <summary>
        /// DateTime.MinValue marks an item not yet used; Summon resets it and Use stamps it.
        /// </summary>
        public DateTime UsedAt { get; set; }

        public void Summon()
        {
            UsedAt = DateTime.MinValue;
            State = ItemState.Summoned;
            SummonImpl();
        }

        /// <summary>
        /// Stamps UsedAt only on the first use after Summon. Red and green shells keep ignoring
        /// collisions with their owner so they do not hit it at launch, while other items restore
        /// that collision. Owner must be non-null.
        /// </summary>
        public void Use(Transform parent)
        {
            State = ItemState.Used;
            if (UsedAt == DateTime.MinValue)
            {
                UsedAt = AppDateTime.UtcNow;
            }

            if (Id != ItemId.RedShell && Id != ItemId.GreenShell)
            {
                SetCollisionWithParent(Owner, true);
            }

            Owner.Animations.DoUseItemAnimation();
            UseImpl(parent);
        }

        /// <summary>
        /// An item that expires while still unused updates the owner's last-use time. ExpireImpl
        /// runs while Owner is still set, and clearing Owner afterwards re-enables collision with
        /// the kart.
        /// </summary>
        public void Expire()
        {
            if (State != ItemState.Used && Owner)
            {
                Owner.UpdateLastTimeUsedItem();
            }
            State = ItemState.Expired;
            if (Owner)
            {
                Owner.ExpireItem(this);
            }

            ExpireImpl();
            Owner = null;
            StartCoroutine(Disable());
        }

        /// <summary>
        /// Keeps the object active for 1.5 s after expiry, so effects started in ExpireImpl can
        /// play, then deactivates it.
        /// </summary>
        private IEnumerator Disable()
        {
            yield return new WaitForSeconds(1.5f);
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Only summoned items move here: OrbitSpeed circles the item around its parent's position
        /// at that many degrees per second, and RotateSpeed turns it about its own up axis.
        /// Orbiting needs a parent.
        /// </summary>
        protected void Update()
        {
            if (State != ItemState.Summoned) return;
            if (OrbitSpeed > 0) transform.RotateAround(transform.parent.position, transform.up, OrbitSpeed * Time.deltaTime);
            if (RotateSpeed > 0) transform.Rotate(Vector3.down, -RotateSpeed * Time.deltaTime);
        }

        /// <summary>
        /// Caches the Body and Effects children and their rest local positions, which LateUpdate
        /// restores every frame.
        /// </summary>
        void Start()
        {
            theItemBody = transform.Find("Body");
            theItemEffects = transform.Find("Effects");

            if (theItemBody && theItemEffects)
            {
                theItemBodyStartPosition = theItemBody.transform.localPosition;
                theItemEffectsPosition = theItemEffects.transform.localPosition;
            }

            if (RotateSpeed < 0.01f && OrbitSpeed < 0.01f)
                bodyTransform = transform.Find("Body");
        }

        private bool IsSiblingOf(BaseItem otherItem)
        {
            return otherItem.Id == Id && otherItem.Owner == Owner;
        }

        /// <summary>
        /// True when otherItem has the same Id and Owner, at least one of the two has been used,
        /// and either was used under 1000 ms ago. An unused item's UsedAt of MinValue gives a huge
        /// elapsed time, so only a recent use counts. Example: two green shells from one kart, the
        /// first fired 300 ms ago, pass through each other.
        /// </summary>
        protected bool ShouldNotCollideWithItem(BaseItem otherItem)
        {
            var now = AppDateTime.UtcNow;
            return IsSiblingOf(otherItem)
                   && ((UsedAt != DateTime.MinValue || otherItem.UsedAt != DateTime.MinValue)
                       && ((now - UsedAt).TotalMilliseconds < 1000 || (now - otherItem.UsedAt).TotalMilliseconds < 1000));
        }

        /// <summary>
        /// Extrapolates visuals between physics steps, using a velocity times Owner.Physics.theTime
        /// minus theFixedTime. Summoned items take the owner's Rigidbody velocity. Used items
        /// derive it from the last two fixed-step samples: positions 0.5 apart over a
        /// fixedDeltaTime of 0.02 give 25 units/s, and 0.01 s elapsed moves the visuals 0.25.
        /// </summary>
        void LateUpdate()
        {
            if (State != ItemState.Summoned && State != ItemState.Used) return;

            Vector3 vel = new Vector3(0, 0, 0);

            if (State == ItemState.Summoned)
            {
                vel = Owner.GetComponent<Rigidbody>().velocity
                      * (Owner.Physics.theTime - Owner.Physics.theFixedTime);

                // Resets the body's local rotation, then adds the extrapolated angle change.
                // Changes of 10 or more are skipped, which also covers an angle wrapping from 359
                // to 0.
                if (bodyTransform != null && RotateSpeed < 0.01f && OrbitSpeed < 0.01f)
                {
                    bodyTransform.localEulerAngles = new Vector3(0, 0, 0);
                    if (((currentEuler - previousEuler) / Time.fixedDeltaTime
                         * (Owner.Physics.theTime - Owner.Physics.theFixedTime)).magnitude < 10)
                        bodyTransform.eulerAngles +=
                            (currentEuler - previousEuler) / Time.fixedDeltaTime
                            * (Owner.Physics.theTime - Owner.Physics.theFixedTime);
                }
            }
            else
            {
                vel = ((currentPosition - previousPosition) / Time.fixedDeltaTime
                       * (Owner.Physics.theTime - Owner.Physics.theFixedTime));
            }

            // Restoring the rest local positions before adding vel keeps offsets from piling up
            // frame over frame.
            if (theItemBody && theItemEffects)
            {
                theItemBody.transform.localPosition = theItemBodyStartPosition;
                theItemEffects.transform.localPosition = theItemEffectsPosition;

                theItemBody.transform.position += vel;
                theItemEffects.transform.position += vel;
            }
        }

        /// <summary>
        /// Credits the owner with a hit unless the target is the owner itself. Damage always
        /// applies, from ItemData.BaseDamage and the owner's AttackPower.
        /// </summary>
        protected void HitKart(KartItem kartTarget)
        {
            if (kartTarget.gameObject != Owner.gameObject)
            {
                Owner.HitKart();
            }

            kartTarget.TookDamage(ItemData.BaseDamage, Owner.Physics.AttackPower);
        }

        protected virtual void SummonImpl()
        {
        }

        protected virtual void UseImpl(Transform parent)
        {
        }

        protected virtual void ExpireImpl()
        {
        }

        /// <summary>
        /// Uses the first Collider found on the kart or its children, and does nothing if either
        /// side has no collider.
        /// </summary>
        public void SetCollisionWithParent(KartItem kartOwner, bool shouldEnable)
        {
            var collider = GetComponent<Collider>();
            var kartCollider = kartOwner.GetComponentInChildren<Collider>();
            if (kartCollider == null || collider == null) return;

            Physics.IgnoreCollision(collider, kartCollider, !shouldEnable);
        }

        /// <summary>
        /// Must run once per fixed step, from the subclass's FixedUpdate, for LateUpdate's velocity
        /// to match fixedDeltaTime.
        /// </summary>
        public void LateFixedUpdate()
        {
            previousPosition = currentPosition;
            currentPosition = transform.position;
            previousEuler = currentEuler;
            currentEuler = transform.eulerAngles;
        }

        /// <summary>
        /// Returns a layer index, or Default when the item has no Body child.
        /// </summary>
        int IMultiverseLayerChangeable.GetLayerMask()
        {
            return theItemBody == null ? LayerMask.NameToLayer("Default") : theItemBody.gameObject.layer;
        }

        /// <summary>
        /// Finds Body and Effects lazily if Start has not run. Without Body nothing changes, and
        /// without Effects only Body is relayered.
        /// </summary>
        void IMultiverseLayerChangeable.SetLayerMask(LayerMask layer)
        {
            if (theItemBody == null)
            {
                theItemBody = transform.Find("Body");
                if (theItemBody == null) return;
            }

            theItemBody.gameObject.SetLayerRecursively(layer);

            if (theItemEffects == null)
            {
                theItemEffects = transform.Find("Effects");
                if (theItemEffects == null) return;
            }

            theItemEffects.gameObject.SetLayerRecursively(layer);
        }
    }
}
