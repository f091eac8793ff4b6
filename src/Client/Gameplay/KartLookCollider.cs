/*
 * Each physics step, reports every collider tagged Kart that stays inside this trigger to the
 * parent KartAnimations, which turns the driver's head toward the nearest one.
 */
using UnityEngine;

namespace BRIBEVEL.Kart.Client.Gameplay
{
    public class KartLookCollider : MonoBehaviour
    {
        private KartAnimations kartAnimations;

        private void Awake()
        {
            kartAnimations = GetComponentInParent<KartAnimations>();
        }

        private void OnTriggerStay(Collider other)
        {
            if (!other.gameObject.CompareTag("Kart"))
            {
                return;
            }

            kartAnimations.LookAtOtherKart(other.transform);
        }
    }
}
