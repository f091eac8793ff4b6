/*
 * Turns three on-screen sliders and several buttons into kart input. Each frame, Update copies the
 * left and right sliders' vertical values and pressed states into the input handler. It also fires
 * the item when the middle slider is pushed near the top. The button callbacks set jump and brake
 * while held and fire the item on release.
 */
using BRIBEVEL.Kart.Client.Gameplay;
using UnityEngine;

namespace BRIBEVEL.Kart.Client.UI.Gameplay
{
    public class SideSlidersControllerView : ControllerView
    {
        [SerializeField]
        private Joystick leftJoystick;

        [SerializeField]
        private Joystick rightJoystick;

        [SerializeField]
        private Joystick middleJoystick;

        /// <summary>
        /// Steps before BasicItemsHint hide all three sliders; that step and every later one show
        /// them, by the enum's order.
        /// </summary>
        public override void SetTutorialMode(TutorialStep tutorialStep)
        {
            base.SetTutorialMode(tutorialStep);

            middleJoystick.gameObject.SetActive(tutorialStep >= TutorialStep.BasicItemsHint);
            rightJoystick.gameObject.SetActive(tutorialStep >= TutorialStep.BasicItemsHint);
            leftJoystick.gameObject.SetActive(tutorialStep >= TutorialStep.BasicItemsHint);
        }

        private void Awake()
        {
            // Only the two steering sliders report a touch; the middle slider does not.
            leftJoystick.PointerDown += () => InputTouched?.Invoke();
            rightJoystick.PointerDown += () => InputTouched?.Invoke();
        }

        // Update is called once per frame
        private void Update()
        {
            // Unity's object test treats unassigned and destroyed handlers and sliders as false,
            // so each copy is skipped until both exist.
            if (InputHandler && leftJoystick)
            {
                InputHandler.LeftSteeringValue = leftJoystick.ButtonVertical;
            }

            if (InputHandler && rightJoystick)
            {
                InputHandler.RightSteeringValue = rightJoystick.ButtonVertical;
            }

            if (InputHandler && leftJoystick)
            {
                InputHandler.HoldingLeftSlider = leftJoystick.Pressed;
            }

            if (InputHandler && rightJoystick)
            {
                InputHandler.HoldingRightSlider = rightJoystick.Pressed;
            }

            // Fires once SoftVertical passes 0.9; this view only ever sets PressedUse to true.
            if (ItemHandler && middleJoystick && middleJoystick.SoftVertical > 0.9f)
            {
                ItemHandler.PressedUse = true;
            }
        }

        public void OnDriftUp()
        {
            if (InputHandler)
            {
                InputHandler.HoldingJump = false;
            }
        }

        public void OnDriftDown()
        {
            if (InputHandler)
            {
                InputHandler.HoldingJump = true;
            }
        }

        public void OnBrakeUp()
        {
            if (InputHandler)
            {
                InputHandler.HoldingBrake = false;
            }
        }

        public void OnBrakeDown()
        {
            if (InputHandler)
            {
                InputHandler.HoldingBrake = true;
            }
        }

        public void OnItemUp()
        {
            if (ItemHandler)
            {
                ItemHandler.PressedUse = true;
            }
        }
    }
}
