/*
 * Drives the in-race HUD by listening to the race controller, the player's kart and its physics,
 * and turning their events into view changes, results pages and tutorial steps. Those three are
 * handed in through write-only setters that subscribe the handlers, so the RaceController setter
 * must run before InitStartTurboTutorial or InitTutorial, which both call into raceController. The
 * view pulls its per-frame values by calling back through IDataProvider.RequestUpdate, which reads
 * them from the race controller and kart. When the kart gains an item, a coroutine run on the kart
 * shows random item sprites in one slot before settling on the real item, and keeps the item
 * button disabled while the first slot is spinning.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BRIBEVEL.Kart.Client.Gameplay;
using BRIBEVEL.Kart.Client.Metagame;
using BRIBEVEL.Kart.Client.UI.Framework;
using UnityEngine;
using Random = UnityEngine.Random;

namespace BRIBEVEL.Kart.Client.UI.Gameplay
{
    public class GameplayViewController : RootViewController<GameplayView>, IDataProvider
    {
        /// <summary>
        /// Factory that NewResultsVc calls to build a fresh results page each time one is needed.
        /// </summary>
        private readonly Func<ResultsViewController> resultsViewConstructor;
        private readonly CupCache cupCache;
        private readonly PlayerCache playerCache;
        private readonly AssetsConfig assetsConfig;
        
        /// <summary>
        /// The results page currently shown, kept so the next NewResultsVc read can close it first.
        /// </summary>
        private ResultsViewController resultsViewController;
        private GameplayKart playerGameplayKart;
        private KartPhysics playerKartPhysics;
        private RaceController raceController;
        private TutorialController tutorialController;
        
        /// <summary>
        /// Invoked once from OnDismiss and then cleared, so a later OnDismiss call does not run it
        /// again.
        /// </summary>
        public Action DestroyGameObjectsCallback { private get; set; }

        /// <summary>
        /// Reading this property has side effects: it closes any earlier results page and builds a
        /// new one, so read it once per presentation and keep the result.
        /// </summary>
        private ResultsViewController NewResultsVc
        {
            get
            {
                if (resultsViewController != null)
                {
                    // Closed at once: the new page is presented over it, and its fade-out would close the new one.
                    resultsViewController.Close(true, false);
                    resultsViewController = null;
                }
                
                resultsViewController = resultsViewConstructor();
                return resultsViewController;
            }
        }

        public PlayerInputHandler InputHandler
        {
            set => View.Controller.InputHandler = value;
        }

        public PlayerItemHandler ItemHandler
        {
            set => View.Controller.ItemHandler = value;
        }

        /// <summary>
        /// Subscribes four kart handlers, then calls two of them directly so the coin count and
        /// item slots are drawn right away rather than on the first kart event.
        /// </summary>
        public GameplayKart PlayerGameplayKart
        {
            set
            {
                playerGameplayKart = value;
                playerGameplayKart.CoinUpdated += OnCoinUpdated;
                playerGameplayKart.ItemUpdated += OnItemUpdated;
                playerGameplayKart.BecameTarget += OnTargeted;
                playerGameplayKart.LostTarget += OnLostTarget;
                // OnCoinUpdated reads the count from the kart, so the argument only triggers a
                // refresh.
                OnCoinUpdated(0);
                // Passing false takes the non-animated path, which just draws the current and next
                // item sprites.
                OnItemUpdated(false);
                // Uses Unity's object truth test; if InitTutorial ran before the kart was set, the
                // tutorial gets the kart here.
                if (tutorialController) tutorialController.Kart = value;
            }
        }

        public KartPhysics PlayerKartPhysics
        {
            set
            {
                playerKartPhysics = value;
                playerKartPhysics.ReturningKartToPosition += OnKartFell;
            }
        }

        public RaceController RaceController
        {
            set 
            {
                raceController = value;
                raceController.RaceStarted += OnRaceStarted;
                raceController.RaceFinished += OnRaceFinished;
                raceController.RaceFinishTryAgain += OnRaceFinishTryAgain;
                raceController.RaceFinishedResults += OnRaceFinishedResults;
                raceController.RaceIntroductionStarted += OnIntroductionStarted;
                raceController.RaceIntroductionFinished += OnIntroductionFinished;
            }
        }

        public GameplayViewController(GameObject viewPrefab, 
            SceneWireframe wireframe,
            Func<ResultsViewController> resultsViewConstructor, 
            AssetsConfig assetsConfig,
            CupCache cupCache,
            PlayerCache playerCache) 
            : base(viewPrefab, wireframe)
        {
            this.resultsViewConstructor = resultsViewConstructor;
            this.cupCache = cupCache;
            this.playerCache = playerCache;
            this.assetsConfig = assetsConfig;
            
            // Hooks the menu button, the intro tap and the data-provider callback while the view
            // is being created.
            SetupView();
        }

        private void SetupView()
        {
            View.MenuAction += MenuButtonCallback;
            View.DataProvider = this;
            View.IntroTapAction += IntroSkipCallback;
        }

        public void SetControllerView(ControllerView cv)
        {
            View.SetController(cv);
        }

        public void SetStartTurboView(StartTurboView stv)
        {
            View.SetStartTurbo(stv);
        }

        public void SetMiniMapTextures(Sprite mapTexture, RenderTexture kartsTexture)
        {
            View.SetMiniMapTextures(mapTexture, kartsTexture);
        }

        public void SetControllerTouchedCallback(Action cb) => View.SetControllerTouchedCallback(cb);

        /// <summary>
        /// Locks the countdown until the accelerate button is first pressed. That press hides the
        /// tutorial and unlocks the countdown, so the race cannot start while the hint is showing.
        /// Nothing happens when the view has no start-turbo element.
        /// </summary>
        public void InitStartTurboTutorial()
        {
            if (View.StartTurbo == null) return;

            View.StartTurbo.ShowTutorial();
            View.StartTurbo.AccelerateButtonDown += () =>
            {
                View.StartTurbo.HideTutorial();
                raceController.UnlockCountdown();
            };
            raceController.LockCountdown();
        }

        /// <summary>
        /// Finds the TutorialController among the view's children, inactive ones included. The race
        /// controller must already be set and must be a TutorialRaceController; with the 'as' cast,
        /// any other type gives null and the next line throws.
        /// </summary>
        public void InitTutorial()
        {
            tutorialController = View.GetComponentInChildren<TutorialController>(true);
            tutorialController.TutorialStepChanged += OnTutorialStepDone;
            tutorialController.CupCache = cupCache;
            tutorialController.ViewController = this;
            var rc = raceController as TutorialRaceController;
            rc.TutorialController = tutorialController;
            // Starts at the Introduction step; later steps come in through OnTutorialStepDone.
            View.SetTutorialMode(TutorialStep.Introduction);
        }

        public override void OnPresent()
        {
            Wireframe.DismissLoading("loading");
        }

        public override void OnDismiss()
        {
            DestroyGameObjectsCallback?.Invoke();
            DestroyGameObjectsCallback = null;
        }

        #region View Callbacks
        /// <summary>
        /// Records start-turbo use only for a Medium or Big start turbo. OnIntroductionFinished
        /// later reads PlayerCache.StartTurboUsed and shows the hint hand only while it is 0.
        /// </summary>
        private void OnRaceStarted()
        {
            View.DisplayHudElements(true);
            if (View.StartTurbo != null && (View.StartTurbo.startTurboType == KartPhysics.TurboType.Medium || View.StartTurbo.startTurboType == KartPhysics.TurboType.Big))
            {
                playerCache.SetStartTurboUsed(true);
            }
            View.DisplayStartTurbo(false);
            if (tutorialController != null)
            {
                tutorialController.Begin();
            }
        }

        /// <summary>
        /// Ends the tutorial and unsubscribes its step handler before the HUD is hidden, so a late
        /// step cannot switch the view back into tutorial mode.
        /// </summary>
        private void OnRaceFinished(bool playerWon)
        {
            if (tutorialController != null)
            {
                tutorialController.End();
                tutorialController.TutorialStepChanged -= OnTutorialStepDone;
            }
            
            View.DisplayHudElements(false);
            View.DisplayFinishRaceText(playerGameplayKart.Position);
        }

        /// <summary>
        /// Clears the requesting overlay and shows a new results page over this one with the final
        /// standings and rewards.
        /// </summary>
        private void OnRaceFinishedResults(bool won, bool quickRace, IReadOnlyCollection<RaceResult> results, RewardMap rewardMap)
        {
            View.FadeOutFinishRaceText();
            Wireframe.DismissRequesting();
            var vc = NewResultsVc;
            vc.Setup(playerGameplayKart, won, quickRace, results, rewardMap);
            vc.PresentOver(this);
        }

        /// <summary>
        /// The try-again action on the results page shows the requesting overlay again before it
        /// runs the race's callback; a null callback is skipped.
        /// </summary>
        private void OnRaceFinishTryAgain(Action tryAgain)
        {
            Wireframe.DismissRequesting();
            var vc = NewResultsVc;
            vc.SetupTryAgain(() =>
            {
                Wireframe.PresentRequesting();
                tryAgain?.Invoke();
            });
            vc.PresentOver(this);
        }

        private void OnTutorialStepDone(TutorialStep step)
        {
            View.SetTutorialMode(step);
        }

        /// <summary>
        /// Calls OnDismiss directly so the race objects are torn down before the page change to the
        /// main menu.
        /// </summary>
        private void MenuButtonCallback()
        {
            OnDismiss();
            Wireframe.PresentPageViewController(() =>
            {
                Wireframe.PresentMainMenu();
            });
        }

        private void IntroSkipCallback()
        {
            raceController.SkipIntroduction();
        }
        #endregion

        #region IDataProvider
        /// <summary>
        /// Returns early until a race controller exists, and until a kart exists it returns after
        /// updating only the countdown and timer.
        /// </summary>
        void IDataProvider.RequestUpdate()
        {
            if (!raceController)
                return;

            View.SetCountdown(raceController.Countdown);
            View.SetTimer(raceController.Time);

            if (!playerGameplayKart)
                return;
            
            View.SetPosition(playerGameplayKart.Position, raceController.Karts.Count);
            // Shows the lap in progress, capped at the maximum. Example: Laps 1 with MaxLaps 3
            // shows 2/3, and once Laps reaches 3 it still shows 3/3.
            View.SetLaps(Math.Min(playerGameplayKart.Laps + 1, raceController.MaxLaps), raceController.MaxLaps);
            View.SetSpeed(playerGameplayKart.Speed);
            View.SetEndurancePercentage(playerGameplayKart.PhysicsAttributes.EndurancePercentage, playerGameplayKart.PhysicsAttributes.FullEndurancePercentage);
            View.SetDebugAttributes(playerGameplayKart.PhysicsAttributes.Get());
            // The alert only follows the kart's distance from the track centre while the kart is
            // targeted.
            if (playerGameplayKart.IsTargeted)
            {
                View.SetAlertPositionRelative(playerGameplayKart.WayPointHandler.DistanceToCenterOfTrack);
            }
        }
        #endregion

        #region Kart Callbacks

        private void OnCoinUpdated(int coins)
        {
            View.SetCoins(playerGameplayKart.Coins, 10);
        }

        /// <summary>
        /// With false, it redraws both slots and shows ItemId.None as an empty (null) sprite. With
        /// true, it animates the slot that changed: if there is no next item, the new item went
        /// into the first slot; otherwise it went into the second. The coroutine runs on the kart's
        /// MonoBehaviour, so it stops if that object is disabled or destroyed.
        /// </summary>
        private void OnItemUpdated(bool addedItem)
        {
            if (!addedItem)
            {
                var firstSprite = playerGameplayKart.CurrentItem == ItemId.None
                    ? null
                    : assetsConfig.Items.GetById(playerGameplayKart.CurrentItem).CircleThumbnail;
                var secondSprite = playerGameplayKart.NextItem == ItemId.None
                    ? null
                    : assetsConfig.Items.GetById(playerGameplayKart.NextItem).CircleThumbnail;
                View.Controller.SetItemSprites(firstSprite, secondSprite);
                return;
            }

            if (playerGameplayKart.NextItem == ItemId.None)
            {
                playerGameplayKart.StartCoroutine(RollFirstSlot());
            }
            else
            {
                playerGameplayKart.StartCoroutine(RollSecondSlot());
            }
        }

        private void OnTargeted(Sprite sprite)
        {
            View.ShowIncomingAlert(sprite);
        }

        private void OnLostTarget()
        {
            View.HideIncomingAlert();
        }

        private void OnKartFell()
        {
            View.DoCameraFallAnimation();
        }
        
        private void OnIntroductionStarted(TrackData trackData)
        {
            View.DisplayHudElements(false);
            View.ShowIntroductionView(trackData);
        }

        /// <summary>
        /// Connects the start-turbo view to the kart's StartTurbo component once the intro ends,
        /// and shows the hint hand only while no start turbo has been recorded as used.
        /// </summary>
        private void OnIntroductionFinished()
        {
            View.HideIntroductionView();

            if (View.StartTurbo != null)
            {
                View.StartTurbo.StartTurbo = playerGameplayKart.GetComponent<StartTurbo>();
                View.DisplayStartTurbo(true);
                if (playerCache.StartTurboUsed == 0)
                {
                    View.StartTurbo.ShowTutorialHand();
                }
            }
        }

        /// <summary>
        /// Picks a sprite from ItemsSpriteList for the spinning effect; only the roll coroutines
        /// call it.
        /// </summary>
        private Sprite GetRandomSprite()
        {
            return assetsConfig.ItemsSpriteList[Random.Range(0, assetsConfig.ItemsSpriteList.Count - 1)];
        }

        /// <summary>
        /// Spins 12 to 17 times, because the integer Random.Range(0, 6) gives 0 to 5. Each spin
        /// waits DelayBeforeSetItem / rolls, so the whole roll takes about DelayBeforeSetItem
        /// whatever the count. Example: a 1.5 s delay with 15 rolls waits 0.1 s per spin. The item
        /// button stays disabled until the real item is shown.
        /// </summary>
        private IEnumerator RollFirstSlot()
        {
            View.Controller.ItemHandler.SetEnabled(false);
            var rolls = Random.Range(0, 6) + 12;
            for (var i = 0; i < rolls; i++)
            {
                View.Controller.SetFirstSlotItemSprite(GetRandomSprite());
                yield return new WaitForSeconds(playerGameplayKart.Constants.DelayBeforeSetItem / rolls);
            }

            View.Controller.SetFirstSlotItemSprite(playerGameplayKart.CurrentItem == ItemId.None ? null
                : assetsConfig.Items.GetById(playerGameplayKart.CurrentItem).CircleThumbnail);
            View.Controller.ItemHandler.SetEnabled(true);
        }

        /// <summary>
        /// Spins the second slot while the first slot's item stays usable. If NextItem becomes None
        /// mid-spin, the item has moved up to the first slot. The coroutine then clears the second
        /// slot once, disables the item button and spins the first slot for the remaining rolls.
        /// The flag keeps that switch from repeating and chooses which slot gets its final sprite.
        /// </summary>
        private IEnumerator RollSecondSlot()
        {
            var isSecondNowFirst = false;
            var rolls = Random.Range(0, 6) + 12;
            for (var i = 0; i < rolls; i++)
            {
                if (playerGameplayKart.NextItem != ItemId.None && !isSecondNowFirst)
                {
                    View.Controller.SetSecondSlotItemSprite(GetRandomSprite());
                }
                else
                {
                    if (!isSecondNowFirst)
                    {
                        View.Controller.SetSecondSlotItemSprite(null);
                        isSecondNowFirst = true;
                        View.Controller.ItemHandler.SetEnabled(false);
                    }
                    View.Controller.SetFirstSlotItemSprite(GetRandomSprite());
                }

                yield return new WaitForSeconds(playerGameplayKart.Constants.DelayBeforeSetItem / rolls);
            }

            if (playerGameplayKart.NextItem != ItemId.None && !isSecondNowFirst)
            {
                View.Controller.SetSecondSlotItemSprite(assetsConfig.Items.GetById(playerGameplayKart.NextItem).CircleThumbnail);
            }
            else
            {
                View.Controller.SetFirstSlotItemSprite(playerGameplayKart.CurrentItem == ItemId.None ? null
                    : assetsConfig.Items.GetById(playerGameplayKart.CurrentItem).CircleThumbnail);
                View.Controller.ItemHandler.SetEnabled(true);
            }
        }
        #endregion
        
        public override void OnApplicationFocus(bool focus)
        {
        }

        public override void OnApplicationPause(bool pause)
        {
        }
    }
}
