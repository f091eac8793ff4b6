/*
 * Turns on-screen button and joystick events into kart input. Press and release callbacks set or
 * clear hold flags on the input handler. The item button and an upward push of the middle joystick
 * set the item handler's use flag. Every handler write is skipped while the handler reference is
 * unset, so the callbacks do nothing harmful before the handlers are assigned or after the base
 * class clears them on destroy.
 */
using UnityEngine;
using UnityEngine.UI;
using BRIBEVEL.Kart.Client.Gameplay;

namespace BRIBEVEL.Kart.Client.UI.Gameplay
{
    public class ButtonControllerView : ControllerView
    {
        [SerializeField] private Joystick middleJoystick;
        [SerializeField] private Button rightJumpButton;
        [SerializeField] private Button leftJumpButton;

        /// <summary>
        /// Extends the base gating, which covers the item display: the joystick and both jump
        /// buttons stay hidden until the step reaches FinishRaceTutorial, which relies on the
        /// enum's ordering for &gt;=.
        /// </summary>
        public override void SetTutorialMode(TutorialStep tutorialStep)
        {
            base.SetTutorialMode(tutorialStep);

            middleJoystick.gameObject.SetActive(tutorialStep >= TutorialStep.FinishRaceTutorial);
            rightJumpButton.gameObject.SetActive(tutorialStep >= TutorialStep.FinishRaceTutorial);
            leftJumpButton.gameObject.SetActive(tutorialStep >= TutorialStep.FinishRaceTutorial);
        }

//---------------------------------------------------------
// ButtonBindings
//---------------------------------------------------------
        public void OnLeftDown()
        {
            // Unity's bool conversion is false for both a null and a destroyed handler.
            if (InputHandler)
            {
                InputHandler.HoldingLeft = true;
            }

            // This fires even when no input handler is set, and only the left and right presses
            // raise it; jump and item presses do not.
            InputTouched?.Invoke();
        }

        public void OnLeftUp()
        {
            if (InputHandler)
            {
                InputHandler.HoldingLeft = false;
            }
        }

        public void OnRightDown()
        {
            if (InputHandler)
            {
                InputHandler.HoldingRight = true;
            }

            InputTouched?.Invoke();
        }

        public void OnRightUp()
        {
            if (InputHandler)
            {
                InputHandler.HoldingRight = false;
            }
        }

        /// <summary>
        /// Use is requested on release, not on press; this view only sets the flag and never clears
        /// it.
        /// </summary>
        public void OnItemUp()
        {
            if (ItemHandler)
            {
                ItemHandler.PressedUse = true;
            }
        }

        public void OnLeftJumpDown()
        {
            if (InputHandler)
            {
                InputHandler.HoldingLeftJump = true;
            }
        }

        public void OnLeftJumpUp()
        {
            if (InputHandler)
            {
                InputHandler.HoldingLeftJump = false;
            }
        }

        public void OnRightJumpDown()
        {
            if (InputHandler)
            {
                InputHandler.HoldingRightJump = true;
            }
        }

        public void OnRightJumpUp()
        {
            if (InputHandler)
            {
                InputHandler.HoldingRightJump = false;
            }
        }

//---------------------------------------------------------
// API
//---------------------------------------------------------
        private void Update()
        {
            // Polled every frame: while the stick's vertical value is above 0.9, use is requested
            // again each frame, so 0.95 sets the flag but exactly 0.9 does not.
            if (!ItemHandler || middleJoystick.SoftVertical <= 0.9f) return;
            ItemHandler.PressedUse = true;
        }
    }
}
