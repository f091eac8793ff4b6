/*
 * Turns keyboard keys, externally set flags and analog slider values into per-frame accelerate,
 * brake, jump and steering commands on the assigned IControllable. Other code writes inputs
 * through the public setters, while the private getters OR each flag with its keyboard key, so
 * either source counts as held. Each Update combines these into a jump latch and a two-slider jump
 * gesture, then pushes all four commands to the controllable.
 */
using UnityEngine;

namespace BRIBEVEL.Kart.Client.Gameplay
{
    public class PlayerInputHandler : MonoBehaviour, IInputHandler
    {
        private bool holdingAccelerate;
        private bool holdingBrake;
        private bool holdingJump;

        private bool holdingLeft;
        private bool holdingRight;

        private bool holdingLeftJump;
        private bool holdingRightJump;

        private bool holdingLeftSlider;
        private bool holdingRightSlider;

        /// <summary>
        /// Remaining window, in seconds, in which holding both sliders still counts as a jump; it
        /// is refilled to 0.2 while neither slider is held.
        /// </summary>
        private float twoSliderPressTime;

        private bool pressedTwoSliders;
        /// <summary>
        /// Jump latch that can outlast the jump keys while a steering key is still held.
        /// </summary>
        private bool jumping;

        /// <summary>
        /// Steering analog value
        /// </summary>
        public float SteeringValue { get; set; }

        public float LeftSteeringValue { get; set; }

        public float RightSteeringValue { get; set; }

        public bool HoldingLeftSlider { get; set; }

        public bool HoldingRightSlider { get; set; }

        public bool HoldingLeft
        {
            private get
            {
                return holdingLeft || Input.GetKey(KeyCode.A);
            }

            set
            {
                this.holdingLeft = value;
            }
        }

        public bool HoldingRight
        {
            private get
            {
                return holdingRight || Input.GetKey(KeyCode.D);
            }

            set
            {
                this.holdingRight = value;
            }
        }

        public bool HoldingLeftJump
        {
            private get
            {
                return holdingLeftJump || Input.GetKey(KeyCode.Q);
            }

            set
            {
                this.holdingLeftJump = value;
            }
        }

        public bool HoldingRightJump
        {
            private get
            {
                return holdingRightJump || Input.GetKey(KeyCode.E);
            }

            set
            {
                this.holdingRightJump = value;
            }
        }

        public bool HoldingAccelerate
        {
            private get
            {
                // Acceleration is on whenever braking is off, so the kart drives forward by
                // default and S switches it to braking.
                return !HoldingBrake;
            }

            set
            {
                this.holdingAccelerate = value;
            }
        }

        public bool HoldingBrake
        {
            private get
            {
                return holdingBrake || Input.GetKey(KeyCode.S);
            }

            set
            {
                this.holdingBrake = value;
            }
        }

        public bool HoldingJump
        {
            private get
            {
                return holdingJump || Input.GetKey(KeyCode.Space);
            }

            set
            {
                this.holdingJump = value;
            }
        }

        public IControllable Controllable { private get; set; }

        /// <summary>
        /// Calls Controllable without a null check, so it must be assigned first; braking is not
        /// zeroed here, and disabling the component stops Update from sending further commands.
        /// </summary>
        public void SetActive(bool active)
        {
            Controllable.SetJumping(0.0f);
            Controllable.SetAccelerating(0.0f);
            Controllable.SetSteering(0.0f);

            enabled = active;
        }

        public void Update()
        {
            if (Controllable == null) return;

            if (!HoldingLeftSlider && !HoldingRightSlider)
            {
                twoSliderPressTime = 0.2f;
            }
            else
            {
                // The timer drains while either slider is held; if left is pressed at 0 s and
                // right at 0.1 s, about 0.1 s remains, so the two-slider jump fires only briefly.
                twoSliderPressTime = Mathf.Max(0.0f, twoSliderPressTime - Time.deltaTime);
            }

            pressedTwoSliders = BoolToFloat(HoldingLeftSlider) + BoolToFloat(HoldingRightSlider) > 1.5f &&
                twoSliderPressTime > 0.0f;

            if (HoldingLeftJump || HoldingRightJump)
            {
                jumping = true;
            }

            // Switching from Q to A keeps the jump active until every jump and steering key is
            // released.
            if (jumping && !HoldingLeftJump && !HoldingRightJump && !HoldingLeft && !HoldingRight)
            {
                jumping = false;
            }

            Controllable.SetAccelerating(BoolToFloat(HoldingAccelerate));
            Controllable.SetBraking(BoolToFloat(HoldingBrake));
            Controllable.SetJumping(BoolToFloat(HoldingJump || jumping || pressedTwoSliders));

            // Inputs are summed without clamping; analog 0.5 with D held gives 1.5, while A and Q
            // together give -1 because of the OR.
            float steeringInput = SteeringValue - LeftSteeringValue + RightSteeringValue +
                BoolToFloat(HoldingRight || HoldingRightJump) - BoolToFloat(HoldingLeft || HoldingLeftJump);

            Controllable.SetSteering(steeringInput);
        }

        private static float BoolToFloat(bool b)
        {
            return b ? 1.0f : 0.0f;
        }
    }
}
