using UnityEngine;

namespace BRIBEVEL.Kart.Client.Gameplay
{
    /// <summary>
    /// Turns the steer input into the kart's turn for one fixed step, in degrees.
    /// </summary>
    public interface ISteerHandler
    {
        float GetSteering(float steerInput, ref float holdingSteerTime, float handling, Vector3 localVel, bool grounded, AnimationCurve steerCurve);
    }
}
