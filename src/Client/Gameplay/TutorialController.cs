/*
 * Runs the tutorial as a step machine. Taps on the view move Introduction to ControlIntroduction1
 * and then to ControlIntroduction2. Steering or touching the controller moves on to WaitItem,
 * getting an item gives UseItem, using it gives FinishRace, and Done follows two seconds later.
 * Every assignment to CurrentStep raises TutorialStepChanged, which is how the race controller
 * reacts to each step, while each change also shows or hides a TutorialView message.
 */
using System.Collections;
using BRIBEVEL.Kart.Client.Metagame;
using BRIBEVEL.Kart.Client.UI.Gameplay;
using UnityEngine;

namespace BRIBEVEL.Kart.Client.Gameplay
{
    public class TutorialController : MonoBehaviour
    {
        GameplayViewController viewController; // The GameplayViewController of the associated RaceController
        public GameplayViewController ViewController
        {
            get { return viewController; }
            set
            {
                viewController = value;
                // Does the same as OnPlayerBeginSteering, so either touching the controller or
                // steering leaves ControlIntroduction2.
                viewController.SetControllerTouchedCallback(() =>
                {
                    if (CurrentStep == TutorialStep.ControlIntroduction2)
                    {
                        CurrentStep = TutorialStep.WaitItem;
                        view.HideAll();
                    }
                });
            }
        }
        public CupCache CupCache { private get; set; }

        public event System.Action<TutorialStep> TutorialStepChanged;  // When the step of the tutorial has changed
        TutorialStep currentStep;
        public TutorialStep CurrentStep
        {
            get { return currentStep; }
            set
            {
                currentStep = value;
                TutorialStepChanged?.Invoke(value);
            }
        }
        GameplayKart kart; // The kart that is being used by the player (useful for giving the player items)
        public GameplayKart Kart
        {
            set
            {
                kart = value;
                // Subscribes on every assignment, and the handler only reacts during WaitItem and
                // UseItem.
                kart.ItemUpdated += OnKartItemUpdated;
            }
            get { return kart; }
        }

        [SerializeField] TutorialView view;

        // Start is called before the first frame update
        void Start()
        {
            this.CurrentStep = TutorialStep.Introduction;
            view.ViewTouched += OnTutorialViewTouched;
        }

        #region Listeners
        private void OnTutorialViewTouched()
        {
            if (this.CurrentStep == TutorialStep.Introduction)
            {
                this.CurrentStep = TutorialStep.ControlIntroduction1;
                view.ShowMessageView("Your kart auto accelerates.");
            }
            else if (this.CurrentStep == TutorialStep.ControlIntroduction1)
            {
                this.CurrentStep = TutorialStep.ControlIntroduction2;
                // Passing false hides the background button, so taps no longer advance and the
                // player must steer to continue.
                view.ShowMessageView("Grab the controls and steer the kart by yourself!", false);
            }
            else if (this.CurrentStep != TutorialStep.ControlIntroduction2 &&
                this.CurrentStep != TutorialStep.WaitItem && this.CurrentStep != TutorialStep.UseItem)
            {
                view.HideAll();
            }
        }

        public void OnPlayerBeginSteering()
        {
            if (this.CurrentStep != TutorialStep.ControlIntroduction2)
            {
                return;
            }

            this.CurrentStep = TutorialStep.WaitItem;
            view.HideAll();
        }

        void OnKartItemUpdated(bool added)
        {
            // A true flag during WaitItem leads to UseItem, and a false flag during UseItem leads
            // to FinishRace; any other pairing is ignored.
            if (this.CurrentStep == TutorialStep.WaitItem & added)
            {
                this.CurrentStep = TutorialStep.UseItem;
                view.ShowMessageView("Use the item you got!", false);
            }
            else if (this.CurrentStep == TutorialStep.UseItem && !added)
            {
                this.CurrentStep = TutorialStep.FinishRace;
                view.ShowMessageView("Great! Now finish the race", false);
                StartCoroutine(WaitAndEndTutorial());
            }
        }

        IEnumerator WaitAndEndTutorial()
        {
            // The finish message stays up for two seconds before Done is set and the view is
            // hidden.
            yield return new WaitForSeconds(2);
            CurrentStep = TutorialStep.Done;
            view.HideAll();
        }
        #endregion


        public void Begin()
        {
            this.gameObject.SetActive(true);

            // Show the initial message
            view.ShowMessageView("Welcome to World Kart! My name is TT.");
        }

        public void End()
        {
            this.gameObject.SetActive(false);
        }

        bool IsTutorialComplete  // If the tutorial is in its last step
        {
            // Relies on enum order, so Done and any later step count as complete.
            get { return CurrentStep >= TutorialStep.Done; }
        }
    }

}
