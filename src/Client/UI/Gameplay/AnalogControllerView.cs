/*
 * Turns touches on an on-screen joystick and buttons into input values on the InputHandler and
 * ItemHandler inherited from ControllerView. Update copies the stick's steering value to the
 * handler every frame. The drift, brake and item methods set flags when their UI events call them.
 * In tutorial mode the joystick appears from the Steer step onward, and the drift and brake
 * buttons appear only from the End step.
 */
using BRIBEVEL.Kart.Client.Gameplay;
using UnityEngine;
using UnityEngine.UI;

namespace BRIBEVEL.Kart.Client.UI.Gameplay {
    public class AnalogControllerView : ControllerView {
        [SerializeField] private Joystick joystick;
        [SerializeField] private Button driftButton;
        [SerializeField] private Button brakeButton;
        public bool CircularAnalogStick;

        public override void SetTutorialMode(TutorialStep tutorialStep) {
            base.SetTutorialMode(tutorialStep);
            // These checks depend on TutorialStep's declared order: any step at or after Steer
            // enables the stick.
            joystick.gameObject.SetActive(tutorialStep >= TutorialStep.Steer);
            driftButton.gameObject.SetActive(tutorialStep >= TutorialStep.End);
            brakeButton.gameObject.SetActive(tutorialStep >= TutorialStep.End);
        }

        private void Awake() {
            // Any press on the joystick raises the inherited InputTouched event.
            joystick.PointerDown += () => { InputTouched?.Invoke(); };
        }

        private void Update() {
            if (InputHandler) {
                // The stick is polled every frame, so the handler always holds the stick's latest
                // value. The circular reading replaces the horizontal one when CircularAnalogStick
                // is set.
                InputHandler.SteeringValue = CircularAnalogStick ? joystick.SoftCircularSpecial : joystick.SoftHorizontal;
            }
        }

        public void OnDriftUp() {
            if (InputHandler) {
                // The drift button drives the handler's HoldingJump flag. Down sets it and up
                // clears it.
                InputHandler.HoldingJump = false;
            }
        }

        public void OnDriftDown() {
            if (InputHandler) {
                InputHandler.HoldingJump = true;
            }
        }

        public void OnBrakeUp() {
            if (InputHandler) {
                InputHandler.HoldingBrake = false;
            }
        }

        public void OnBrakeDown() {
            if (InputHandler) {
                InputHandler.HoldingBrake = true;
            }
        }

        public void OnItemUp() {
            if (ItemHandler) {
                // The flag is set on release, and nothing in this class clears it.
                ItemHandler.PressedUse = true;
            }
        }
    }
}
