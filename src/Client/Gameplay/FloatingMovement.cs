/*
 * Keeps a moving item glued to the track. Each frame it casts a ray down along the last ground
 * normal, tilts and eases the object onto the surface it hits, and raises GroundNotFound once the
 * track has been missing for about three seconds.
 */
using System;
using UnityEngine;

namespace BRIBEVEL.Kart.Client.Gameplay
{
    public class FloatingMovement : MonoBehaviour
    {
        public event Action GroundNotFound;
        
        public Transform GroundRay;

        public Vector3 GroundNormal { get; private set; }

        private int noGroundHitsLimit;
        private int currentNoGroundHits;

        void Update()
        {
            // Frame count for about 3 s at the current frame rate: 60 fps gives ceil(3 / 0.0167) =
            // 180 frames.
            noGroundHitsLimit = Mathf.CeilToInt(3.0f / Time.deltaTime);
            var upDirection = GroundNormal.magnitude > 0.01f ? GroundNormal.normalized : transform.up;
            RaycastHit groundHit;
            // The ray starts one unit above GroundRay, or above the object, and reaches 20 units,
            // against the Track layer only.
            Physics.Raycast(GroundRay != null ? GroundRay.position + upDirection.normalized : transform.position + upDirection.normalized, -upDirection, out groundHit, 20.0f, LayerMask.GetMask("Track"));
            // With no hit, an owned item borrows its owner's pivot up as the normal; otherwise the
            // miss leaves a zero normal.
            if (groundHit.collider == null && GetComponent<BaseItem>() != null && GetComponent<BaseItem>().Owner != null)
            {
                groundHit.normal = GetComponent<BaseItem>().Owner.Physics.Pivot.transform.up;
            }
            GroundNormal = groundHit.normal;
            if (groundHit.collider == null)
            {
                currentNoGroundHits++;
                // The event repeats every frame after the limit until ground is hit again.
                if (currentNoGroundHits >= noGroundHitsLimit)
                {
                    GroundNotFound?.Invoke();
                }
            }
            else
            {
                currentNoGroundHits = 0;
                FixObjectHeight(groundHit);
            }
        }

        private void FixObjectHeight(RaycastHit groundHit)
        {
            if (groundHit.collider == null) return;
            transform.rotation = Quaternion.LookRotation(transform.forward, GroundNormal);
            // Moves a fraction 4 × deltaTime of the gap toward the hit point, so height settles
            // over several frames: 1 unit above with deltaTime 0.02 moves 0.08.
            Vector3 heightCorrection = (transform.position-groundHit.point)*Time.deltaTime*4 ;
            transform.position = transform.position-heightCorrection;
        }
    }
}
