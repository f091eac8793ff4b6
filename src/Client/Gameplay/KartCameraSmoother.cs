/*
 * Each frame, turns the Smoother transform toward Pivot's orientation, blending forward by
 * forwardSpeed*deltaTime and up by lerpSpeed*deltaTime, so the rig trails the kart's rotation.
 */
using UnityEngine;

namespace BRIBEVEL.Kart.Client.Gameplay
{
    public class KartCameraSmoother : MonoBehaviour
    {
        public float forwardSpeed = 10f;
        public float lerpSpeed = 2f;
        public Transform Smoother;
        public Transform Pivot;

        private void Update()
        {
            Quaternion newQuaternion = Quaternion.LookRotation(
                Vector3.Lerp(Smoother.forward, Pivot.forward, forwardSpeed * Time.deltaTime),
                Vector3.Lerp(Smoother.up, Pivot.up, lerpSpeed * Time.deltaTime)
                );

            Smoother.rotation = Quaternion.Slerp(Smoother.rotation, newQuaternion, lerpSpeed);
        }
    }
}
