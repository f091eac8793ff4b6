/*
 * Turns a steering input into a steering value scaled by handling, a speed curve, travel direction
 * and how long a hard turn has been held.
 */
using UnityEngine;

namespace BRIBEVEL.Kart.Client.Gameplay
{
    public class DefaultKartSteerHandler : ISteerHandler
    { 

        public float GetSteering(float steerInput, ref float holdingSteerTime, float handling, Vector3 localVel, bool grounded, AnimationCurve steerCurve)
        {
            float steeringDeltaTime = 0.6f;

            // The hold timer runs only for input of at least 0.6 at a forward speed of 20 or more.
            // For example, 1.2 s of full lock gives a response of 0.85 instead of 0.6.
            if (Mathf.Abs(steerInput) < steeringDeltaTime || localVel.z < 20f)
            {
                holdingSteerTime = 0f;
            }
            else
            {
                holdingSteerTime += Time.fixedDeltaTime;
            }

            float steeringResponse = steeringDeltaTime;
            if (holdingSteerTime > 2.5f)
            {
                steeringResponse = 1.2f;
            }
            else if (holdingSteerTime > 1.5f)
            {
                steeringResponse = 1f;
            }
            else if (holdingSteerTime > 1f)
            {
                steeringResponse = 0.85f;
            }

            // Airborne karts steer at half strength, and Sign flips the steering when reversing.
            return (grounded ? 1f : 0.5f) * steerInput * handling * steerCurve.Evaluate(Mathf.Abs(localVel.z)) * Mathf.Sign(localVel.z) * steeringResponse;
        }
    }
}
