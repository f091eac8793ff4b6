/*
 * Race controller for the tutorial. The race starts right away with a lap limit of 1000, and the
 * player's kart is handed between AI input and player input as TutorialController changes step.
 * Each frame, the forced rubber banding of the AI karts is set from the current step. When the
 * tutorial reaches Done, the lap limit drops to one and every kart's lap count is reset to zero.
 */
using System.Collections;
using UnityEngine;

namespace BRIBEVEL.Kart.Client.Gameplay
{
    public class TutorialRaceController : RaceController
    {
        public TutorialController TutorialController;

        protected override void Start()
        {
            // Set the maximum possible laps that a race can last to a very high number (so that the race takes an unlimited number of laps to end)
            this.MaxLaps = 1000;

            StartRace();

            this.TutorialController.TutorialStepChanged += OnTutorialStepChanged;
        }

        protected override void Update()
        {
            // The base update runs first. In WaitItem and Done no branch matches, so AI karts keep
            // the multipliers set in the previous step.
            base.Update();

            if (this.TutorialController.CurrentStep < TutorialStep.WaitItem) // Control introduction
            {
                // For example, an AI kart 3 waypoints away gets 1.3, one at 0 gets 0.7, and one at
                // -5 keeps 1.0.
                AdaptRubberBanding(1.0f, 1.3f, 0.7f, 2, -2);
            }
            else if (this.TutorialController.CurrentStep == TutorialStep.UseItem) // One kart chasing the player 1, the other 0
            {
                AdaptRubberBanding(1.0f, 1.3f, 0.8f, -2, -3);
            }
            else if (this.TutorialController.CurrentStep == TutorialStep.FinishRace) // All karts behind the player (to make it easier to finish)
            {
                // All three multipliers are 0.5, so distance makes no difference.
                AdaptRubberBanding(0.5f, 0.5f, 0.5f, 0, 0);
            }
        }

        protected override IEnumerator StartCountdown(int time)
        {
            RaceCountdownStarted?.Invoke();

            State = RaceState.Countdown;
            this.Countdown = time;

            // Item boxes, bot item use and the start turbo are switched off before the countdown;
            // a time of 3 gives three one-second waits plus 0.1 s.
            DisableItemBoxes();
            DisableBotItemBehaviour();
            DisableStartTurbo();

            while (Countdown > 0)
            {
                yield return new WaitForSeconds(1);
                Countdown--;
            }

            yield return new WaitForSeconds(0.1f);    // An small aditional delay

            // The player's input is handed to the AI only after EnableControls, so the kart is
            // AI-driven from the start of the race.
            EnableControls();

            State = RaceState.Started;

            StartCoroutine(UpdateRankingTask());

            // Disable the player's controls and let the AI drive the kart
            DisablePlayerControls();

            RaceStarted?.Invoke();
        }

        void DisableBotItemBehaviour()
        {
            foreach (var kart in Karts)
            {
                if (kart.IsAI)
                {
                    // Assumes every AI kart carries an AIItemHandler.
                    kart.GetComponent<AIItemHandler>().enabled = false;
                }
            }
        }

        protected override void DisablePlayerControls()
        {
            // Disable the player's controls (PlayerInputHandler) and let the AI drive the kart
            Player.GetComponent<PlayerInputHandler>().enabled = false;
            var aiInputHandler = Player.GetComponent<AIInputHandler>();
            // Reuses an existing AIInputHandler or adds one wired to the kart's KartPhysics, so
            // repeated calls do not add a second one.
            if (aiInputHandler == null) // If the player does not have the aiInputHandler
            {
                var kartPhysics = Player.GetComponent<KartPhysics>();
                var newAiInputHandler = Player.gameObject.AddComponent<AIInputHandler>();
                newAiInputHandler.Controllable = kartPhysics;
            }
            else
            {
                aiInputHandler.enabled = true;
            }
        }

        #region Listeners
        void OnTutorialStepChanged(TutorialStep step)
        {
            if (step == TutorialStep.UseItem)
            {
                DisablePlayerControls();
            }
            if (step == TutorialStep.WaitItem)
            {
                ReestablishPlayerControl();
                EnableTutorialItemBoxes();
            }
            if (step == TutorialStep.FinishRace)
            {
                ReestablishPlayerControl();
            }
            if (step == TutorialStep.Done)
            {
                // Lap counting restarts from zero against a one-lap limit.
                this.MaxLaps = 1;
                foreach (var kart in this.Karts)
                {
                    kart.Laps = 0;
                }
            }
        }
        #endregion

        void AdaptRubberBanding(float baseMultiplier, float highMultiplier, float lowMultiplier, int bigDistance, int smallDistance)
        {
            foreach (var kart in Karts)
            {
                if (kart.IsAI)
                {
                    var rubberBandingMultiplier = baseMultiplier;
                    // Checked from the largest distance down: at or above bigDistance gives
                    // highMultiplier, at or above smallDistance gives lowMultiplier, and anything
                    // else gives baseMultiplier.
                    if (kart.DistanceToPlayerInWaypoints >= bigDistance)
                    {
                        rubberBandingMultiplier = highMultiplier;
                    }
                    else if (kart.DistanceToPlayerInWaypoints >= smallDistance)
                    {
                        rubberBandingMultiplier = lowMultiplier;
                    }
                    kart.GetComponent<AIInputHandler>().ForcedRubberBanding = rubberBandingMultiplier;
                }
            }
        }

        void ReestablishPlayerControl()
        {
            Player.GetComponent<PlayerInputHandler>().enabled = true;
            // Expects the AIInputHandler that DisablePlayerControls adds at race start.
            Player.GetComponent<AIInputHandler>().enabled = false;
        }

        void EnableTutorialItemBoxes()
        {
            // Resources.FindObjectsOfTypeAll also returns inactive objects, which is how the
            // hidden tutorial boxes are found.
            foreach (var itemBox in Resources.FindObjectsOfTypeAll(typeof(TutorialItemBox)))
            {
                ((TutorialItemBox)itemBox).gameObject.SetActive(true);
            }
        }

        void DisableItemBoxes()
        {
            // FindObjectsOfType only returns active objects.
            foreach (var itemBox in FindObjectsOfType<ItemBox>())
            {
                itemBox.gameObject.SetActive(false);
            }
        }

    }

}
