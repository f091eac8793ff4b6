/*
 * Raises KartCompletedLap each time a collider tagged Kart, with a GameplayKart among its parents,
 * enters the trigger. Counting laps is left to subscribers.
 */
using System;
using UnityEngine;

namespace BRIBEVEL.Kart.Client.Gameplay
{
    /// <summary>
    /// Notify when one racer has completed a lap
    /// </summary>
    public class FinishLine : MonoBehaviour
    {
        public event Action<GameplayKart> KartCompletedLap;
        
        public void InjectDependencies(int laps)
        {
        
        }
        
        private void OnTriggerEnter(Collider other)
        {
            if (!other.CompareTag("Kart"))
            {
                return;
            }

            // The lookup starts at the collider and climbs its parents; tagged colliders without a
            // GameplayKart are ignored.
            var kart = other.GetComponentInParent<GameplayKart>();
            if (kart == null)
            {
                return;
            }

            KartCompletedLap?.Invoke(kart);
        }
    }
}
