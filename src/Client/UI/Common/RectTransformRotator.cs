/*
 * Each frame, turns the target about its Z axis at speed degrees per second, so the rate doesn't
 * depend on frame rate.
 */
using UnityEngine;

namespace BRIBEVEL.Kart.Client.UI.Common
{
    public class RectTransformRotator : MonoBehaviour
    {
        [SerializeField] private RectTransform target;
        [SerializeField] private float speed = 200.0f;
        
        private void Update()
        {
            target.Rotate(0, 0, speed * Time.deltaTime);
        }
    }
}
