/*
 * In each LateUpdate, orients the object from the camera passed to Setup; before Setup it does
 * nothing.
 */
using UnityEngine;

namespace BRIBEVEL.Kart.Utils
{
    // Rotate to face the camera.
    public class CameraFacingBillboard : MonoBehaviour
    {
        private Camera referenceCamera;

        public void Setup(Camera refCamera)
        {
            referenceCamera = refCamera;
        }

        private void LateUpdate()
        {
            if (referenceCamera == null)
            {
                return;
            }

            Quaternion rot = referenceCamera.transform.rotation;

            // Aims at a point one unit along the camera's back direction, kept at the object's own
            // height, and then adds a fixed 50-degree turn about world up.
            Vector3 targetPos = transform.position + rot * Vector3.back;
            targetPos.y = transform.position.y;

            Vector3 upDir = rot * Vector3.up;

            transform.LookAt(targetPos, upDir);
            transform.RotateAround(transform.position, Vector3.up, 50);
        }
    }
}
