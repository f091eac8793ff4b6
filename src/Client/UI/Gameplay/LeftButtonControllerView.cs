/*
 * Button-based controller view: each steering, drift and brake button sets its held flag on the
 * input handler on press and clears it on release, and the item button requests use on release.
 * Calls are skipped while a handler is unset or destroyed.
 */
using BRIBEVEL.Kart.Client.Gameplay;

namespace BRIBEVEL.Kart.Client.UI.Gameplay
{
    using UnityEngine;
    using UnityEngine.UI;

    public class LeftButtonControllerView : ControllerView
    {
        [SerializeField] private Button rightButton;
        [SerializeField] private Button leftButton;
        [SerializeField] private Button driftButton;
        [SerializeField] private Button brakeButton;

        /// <summary>
        /// Calls the base first, then shows only the buttons the current tutorial step allows.
        /// </summary>
        public override void SetTutorialMode(TutorialStep tutorialStep)
        {
            base.SetTutorialMode(tutorialStep);
            // Steering buttons show from TutorialStep.Steer. The 99999 threshold keeps drift and
            // brake hidden for any real step value.
            rightButton.gameObject.SetActive(tutorialStep >= TutorialStep.Steer);
            leftButton.gameObject.SetActive(tutorialStep >= TutorialStep.Steer);
            driftButton.gameObject.SetActive((int)tutorialStep >= 99999);
            brakeButton.gameObject.SetActive((int)tutorialStep >= 99999);
        }


        /// <summary>
        /// Only the two steering presses raise InputTouched; drift, brake and item presses do not.
        /// </summary>
        public void OnLeftDown()
        {
            if (InputHandler)
                InputHandler.HoldingLeft = true;

            InputTouched?.Invoke();
        }

        public void OnLeftUp()
        {
            if (InputHandler)
                InputHandler.HoldingLeft = false;
        }

        public void OnRightDown()
        {
            if (InputHandler)
                InputHandler.HoldingRight = true;

            InputTouched?.Invoke();
        }

        public void OnRightUp()
        {
            if (InputHandler)
                InputHandler.HoldingRight = false;
        }
        
        /// <summary>
        /// The drift button drives the input handler's HoldingJump flag.
        /// </summary>
        public void OnDriftUp()
        {
            if (InputHandler)
                InputHandler.HoldingJump = false;
        }

        public void OnDriftDown()
        {
            if (InputHandler)
                InputHandler.HoldingJump = true;
        }

        public void OnBrakeUp()
        {
            if (InputHandler)
                InputHandler.HoldingBrake = false;
        }

        public void OnBrakeDown()
        {
            if (InputHandler)
                InputHandler.HoldingBrake = true;
        }

        /// <summary>
        /// The item is used on release by setting PressedUse; nothing in this class clears it.
        /// </summary>
        public void OnItemUp()
        {
            if (ItemHandler)
                ItemHandler.PressedUse = true;
        }
    }
}
