/*
 * Once RandomizeStartTurbo is called, it waits a random 1.1 to 4 seconds and then sets
 * StartTurbo.HoldingAccelerate. Calling it again starts another independent countdown.
 */
using System.Collections;
using UnityEngine;

namespace BRIBEVEL.Kart.Client.Gameplay
{
    public class AIStartTurboHandler : MonoBehaviour
    {
        public StartTurbo StartTurbo;
        private const float minTime = 1.1f;
        private const float maxTime = 4f;

        public void SetActive(bool active)
        {
            enabled = active;
        }

        public void RandomizeStartTurbo()
        {
            float time = Random.Range(minTime, maxTime);
            StartCoroutine(StartTurboCountdown(time));
        }

        private IEnumerator StartTurboCountdown(float time)
        {
            yield return new WaitForSeconds(time);
            StartTurbo.HoldingAccelerate = true;
            yield return null;
        }
    }
}
