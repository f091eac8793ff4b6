/*
 * Bobs an object around the world position it had at Awake, with amplitude FloatingHeight and a
 * cycle of Period seconds; for example, with Period 2 it reaches full height at 0.5 s.
 */
using UnityEngine;

namespace BRIBEVEL.Kart.Client.Gameplay
{
    public class FloatingObject : MonoBehaviour
    {
        public float FloatingHeight;
        public float Period;

        private Vector3 startingPosition;

        private void Awake()
        {
            startingPosition = transform.position;
        }
    
        void Update()
        {
            transform.position = startingPosition + new Vector3(0f, FloatingHeight * Mathf.Sin(2 * Mathf.PI * Time.time / Period), 0f);
        }
    }
}
