/*
 * Coroutine that plays the gacha opening. It fires the animator trigger, plays the unlocking sound
 * after 0.1 s and waits openingTime. It then plays the opening sound and particles and waits one
 * more second plus a frame, so a caller that yields on it resumes after the effects.
 */
using System.Collections;
using BRIBEVEL.Kart.Utils.Analytics;
using UnityEngine;
using UnityEngine.Events;

namespace BRIBEVEL.Kart.Client.UI.Store
{
	public class Gacha3D : MonoBehaviour
	{
		[SerializeField] private ParticleSystem openParticles;
		
		[SerializeField] private Animator gachaAnimator;
		
		[SerializeField] private AudioSource audioSource;
		[SerializeField] private AudioClip unlockingSound;
		[SerializeField] private AudioClip openingSound;

		[SerializeField] private float openingTime = 1f;

		private const string OpenAnimationTrigger = "OpenGacha";

		public IEnumerator TriggerGachaOpening()
		{
			gachaAnimator.SetTrigger(OpenAnimationTrigger);
			
			audioSource.clip = unlockingSound;
			audioSource.PlayDelayed(0.1f);
			
			yield return new WaitForSeconds(openingTime);

			audioSource.clip = openingSound;
			audioSource.Play();
			
			openParticles.Play();
			yield return new WaitForSeconds(1f);
			
            yield return null;
        }
	}
}
