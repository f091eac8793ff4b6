/*
 * Each frame, eases the object's yaw toward targetY by the fraction deltaTime × speed of the
 * remaining angle.
 */
using UnityEngine;

namespace BRIBEVEL.Kart.Client.UI.Store
{
    public class OfferKartRotator: MonoBehaviour
    {
        [SerializeField] private float speed = 5;
        [SerializeField] private float targetY  = 265f;

        void Update()
        {
            transform.rotation = Quaternion.Euler(0 , Mathf.Lerp(transform.rotation.eulerAngles.y, targetY, Time.deltaTime * speed ), 0);
        }
    }
}
