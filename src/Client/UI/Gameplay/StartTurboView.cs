/*
 * Draws the start-turbo gauge from the StartTurbo object, read every frame: a pointer swept by
 * engine rpm and three glows that fade in for the small, medium or big turbo level. The accelerate
 * button writes the held state back into StartTurbo and raises events. The tutorial methods show
 * or hide hint text, a glow and a pointing hand. StartTurbo must be assigned before the first
 * Update, which reads it without a check.
 */
using System;
using BRIBEVEL.Kart.Client.Gameplay;
using BRIBEVEL.Kart.Client.UI.Tutorial;
using BRIBEVEL.Kart.Utils;
using UnityEngine;
using UnityEngine.UI;
using static BRIBEVEL.Kart.Client.Gameplay.KartPhysics;


namespace BRIBEVEL.Kart.Client.UI.Gameplay
{
    public class StartTurboView : MonoBehaviour
    {
        /// <summary>
        /// Hidden in the inspector, so the owner sets it in code.
        /// </summary>
        [HideInInspector]
        public StartTurbo StartTurbo;

        [SerializeField]
        private Image pointer;

        [SerializeField]
        private GameObject tutorialText;

        [SerializeField]
        private Transform AccelerationButton;

        [SerializeField]
        private RectTransform tutorialHandTarget;

        [SerializeField]
        private Image buttonGlow;

        [SerializeField]
        private TutorialHand tutorialHand;

        [SerializeField]
        private Image blueGlow;

        [SerializeField]
        private Image yellowGlow;

        [SerializeField]
        private Image purpleGlow;

        /// <summary>
        /// minAngle and maxAngle bound the pointer sweep; the rotation is the negated interpolation
        /// between them.
        /// </summary>
        [SerializeField]
        private float minAngle = -116f;

        [SerializeField]
        private float maxAngle = 28f;

        public TurboType startTurboType;

        public event System.Action AccelerateButtonDown;
        public event System.Action AccelerateButtonUp;

        /// <summary>
        /// Glows start fully transparent, so none shows before Update fades one in.
        /// </summary>
        private void Start()
        {
            SetImageAlpha(blueGlow, 0);
            SetImageAlpha(yellowGlow, 0);
            SetImageAlpha(purpleGlow, 0);
        }

        public void OnAccelerateButtonDown()
        {
            StartTurbo.HoldingAccelerate = true;
            // A press also hides the tutorial hand.
            HideTutorialHand();
            AccelerateButtonDown?.Invoke();
        }

        public void OnAccelerateButtonUp()
        {
            StartTurbo.HoldingAccelerate = false;
            AccelerateButtonUp?.Invoke();
        }

        public void ShowTutorial()
        {
            tutorialText.SetActive(true);
            buttonGlow.gameObject.SetActive(true);
        }

        public void HideTutorial()
        {
            tutorialText.SetActive(false);
            buttonGlow.gameObject.SetActive(false);
        }

        public void ShowTutorialHand()
        {
            tutorialHand.Setup(AccelerationButton, tutorialHandTarget);
        }

        public void HideTutorialHand()
        {
            tutorialHand.Hide();
        }

        /// <summary>
        /// With the default angles, the pointer's z rotation is 116 degrees at CurrentRpm 0, -28 at
        /// 1 and 44 at 0.5.
        /// </summary>
        private void Update()
        {
            startTurboType = StartTurbo.TurboLevel;

            //Fade alpha values of glows depending on turbo rating
            LerpImageAlpha(blueGlow, startTurboType == TurboType.Small ? 1 : 0, 0.1f);
            // Each frame moves alpha a fixed share of the way to its target. With 0.2, yellow
            // reaches about 0.89 after ten frames (1 - 0.8^10), so the rate is per frame, not per
            // second.
            LerpImageAlpha(yellowGlow, startTurboType == TurboType.Medium ? 1 : 0, 0.2f);
            LerpImageAlpha(purpleGlow, startTurboType == TurboType.Big ? 1 : 0, 0.3f);

            //Rotate pointer
            pointer.transform.localRotation = Quaternion.Euler(0, 0, -(minAngle + StartTurbo.CurrentRpm * (maxAngle - minAngle)));
        }

        private void SetImageAlpha(Image image, float alpha)
        {
            var col = image.color;
            col.a = alpha;
            image.color = col;
        }

        private void LerpImageAlpha(Image image, float target, float speed)
        {
            SetImageAlpha(image, Mathf.Lerp(image.color.a, target, speed));
        }
    }
}
