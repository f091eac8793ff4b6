/*
 * Clamped PID controller that takes one step per Compute call at a fixed dt, with the derivative
 * taken on the measured input.
 */
#region

using System;
using UnityEngine;

#endregion

namespace BRIBEVEL.Kart.Client.Gameplay.Ghost
{
    public class PIDController
    {
        private float kp;
        private float ki;
        private float kd;

        private float min;
        private float max;
        private float dt;

        private bool dFilterEnabled;

        private float iTerm;
        private float lastInput;
        private bool  firstRun;

        /// <summary>
        /// dt is folded into the gains; for example, i 0.01 and d 0.25 at dt 0.02 become 0.0002 and
        /// 12.5 per step.
        /// </summary>
        public PIDController(float kp, float ki, float kd, float outMin, float outMax, float dt,
            bool filterEnabled = false)
        {
            this.kp = kp;
            this.ki = ki * dt;
            this.kd = kd / dt;

            min = outMin;
            max = outMax;
            this.dt = dt;

            dFilterEnabled = filterEnabled;

            iTerm     = 0;
            lastInput = 0;
            firstRun  = false;
        }


        // Step Function
        public float Compute(float setPoint, float input, bool debug = false)
        {
            // Error
            var error = setPoint - input;

            // P
            var pTerm = kp * error;

            // I
            iTerm += ki * error;
            // Clamping the integral to the output range keeps it from winding up past what the
            // output can use.
            iTerm =  Mathf.Max(Mathf.Min(iTerm, max), min);

            // D
            var dInput = KickFilter(input, debug);
            // The derivative uses the change in input rather than in error, so a setpoint jump
            // gives no spike; it is subtracted because rising input means falling error.
            var dTerm  = kd * dInput;

            // Remember it for further computations
            lastInput = input;

            // return controlVariable
            return Mathf.Max(Mathf.Min(pTerm + iTerm - dTerm, max), min);
        }

        // Kick Filter
        float KickFilter(float input, bool debug = false)
        {
            var dInput = input - lastInput;
            if (dFilterEnabled)
            {
                // With filtering on, a jump of at least a quarter of the last input is replaced by
                // 1% of that input, in the jump's direction.
                if (Math.Abs(dInput) >= 0.25f * Math.Abs(lastInput))
                {
                    dInput = 0.01f * Mathf.Abs(lastInput);
                    if (input < lastInput)
                        dInput *= -1;
                }
            }

            // Only Reset sets firstRun, so the first Compute after Reset has no derivative term; a
            // new controller instead starts with lastInput at 0.
            if (firstRun)
            {
                dInput   = 0;
                firstRun = false;
            }

            return dInput;
        }

        public void Reset()
        {
            iTerm     = 0;
            lastInput = 0;
            firstRun = true;
        }
    }
}
