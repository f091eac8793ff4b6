/*
 * Computes ghost-kart steering from input, handling and a speed curve, halved while airborne and
 * signed by travel direction, and counts how long a strong steer has been held.
 */
using UnityEngine;


namespace BRIBEVEL.Kart.Client.Gameplay.Ghost
{

	public class GhostKartSteerHandler: ISteerHandler
	{
		private const float LSTEER_THRESHOLD = 0.6f;

		public float GetSteering(float steerInput, ref float holdingSteerTime, float handling, Vector3 localVel, bool grounded, AnimationCurve steerCurve)
		{
			if (Mathf.Abs(steerInput) < LSTEER_THRESHOLD || localVel.z < 20f)
			{
				holdingSteerTime = 0f;
			} else
			{
				holdingSteerTime += Time.fixedDeltaTime;
			}

			float MaxAngle = 1.2f;

			return (grounded ? 1f : 0.5f) * steerInput * handling * steerCurve.Evaluate(Mathf.Abs(localVel.z)) * Mathf.Sign(localVel.z) * MaxAngle;
		}
	}
}
