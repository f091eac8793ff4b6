/*
 * Controls which full-screen controller the client UI shows: one root controller at a time, an
 * optional garage page holder loaded from an additive scene, and overlays for loading, tooltips,
 * blocking requests and popups. Each Present method opens a loading request under its state's
 * name, builds a controller through ViewControllerFactory and hands it to
 * PresentRootViewController. That method pushes the state onto Context, swaps the root and
 * dismisses the same loading request. A TaskBarrier counts the open loading requests, so the
 * loading view stays up until each requester has dismissed its own. Connection-error retries are
 * grouped by requester and run together from one shared popup.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using BRIBEVEL.Kart.App;
using BRIBEVEL.Kart.Client.Metagame;
using BRIBEVEL.Kart.Client.UI.Common;
using BRIBEVEL.Kart.Client.UI.GameModes;
using BRIBEVEL.Kart.Client.UI.GenericPopup;
using BRIBEVEL.Kart.Client.UI.KartShop;
using BRIBEVEL.Kart.Client.UI.Loading;
using BRIBEVEL.Kart.Client.UI.MainMenu;
using BRIBEVEL.Kart.Client.UI.Store;
using BRIBEVEL.Kart.Client.UI.Tasks.Source.Tasks;
using BRIBEVEL.Kart.Client.UI.Inventory;
using BRIBEVEL.Kart.Utils;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace BRIBEVEL.Kart.Client.UI.Framework
{
    public class SceneWireframe : ITooltipPresenter
    {
        /// <summary>
        /// Retry callbacks waiting on the connection-error popup, keyed by requester. A requester
        /// may queue several, and CancelConnectionError (also called from DismissLoading) drops all
        /// of that requester's entries.
        /// </summary>
        private readonly IDictionary<string, List<Action>> errorCallbacks = new Dictionary<string, List<Action>>();
        private readonly BasicViewControllerFactory basicViewControllerFactory;
        
        /// <summary>
        /// Requester names that Start uses to hold the loading view open; each one has to be passed
        /// to DismissLoading later, or the loading view stays up.
        /// </summary>
        public const string KeyStarting = "starting";
        public const string KeyMetagame = "metagame";
        public const string KeyLoading = "loading";

        /// <summary>
        /// Only readable from inside. The Present methods and the lazy garage getter read it, so it
        /// has to be set before any of them runs.
        /// </summary>
        public ViewControllerFactory ViewControllerFactory { private get; set; }
        public ViewFactory ViewFactory { private get; set; }
        
        private LoadingViewController loadingViewController;
        /// <summary>
        /// The single full-screen controller; PresentRootViewController replaces it, and it is null
        /// before the first present or after DismissRootViewController.
        /// </summary>
        private RootViewController rootViewController;
        private GarageViewController garageVc;
        private TooltipViewController tooltipVc;
        private RequestBlockViewController requestVc;

        /// <summary>
        /// Null when no loading request is pending; PresentLoadingView creates it and
        /// ExecuteTaskCompletion drops it.
        /// </summary>
        private TaskBarrier taskBarrier;
        private LoadProgressMap loadProgressMap;
        /// <summary>
        /// Set while the connection-error popup or a PresentPopup popup is open;
        /// PresentConnectionError reads it so that it does not build a second error popup.
        /// </summary>
        private bool presentingConnectionError;

        /// <summary>
        /// The loading controller takes precedence while it exists, so anything presented over
        /// CurrentViewController during a transition sits above the loading screen. Otherwise this
        /// is the root controller, which may be null.
        /// </summary>
        public ViewController CurrentViewController => (loadingViewController as ViewController) ?? rootViewController;
        public GarageViewController GarageController => GarageVc;
        public SceneContext Context { get; }
        public MetagameUtils MetagameUtils { get; set; }
        /// <summary>
        /// Created on first access and then reused. DismissTooltip checks the field rather than
        /// this getter, so it never creates a tooltip only to close it.
        /// </summary>
        public TooltipViewController TooltipVc => tooltipVc ?? (tooltipVc = basicViewControllerFactory.CreateTooltipViewController());
        private RequestBlockViewController RequestVc => requestVc ?? (requestVc = basicViewControllerFactory.CreateRequestBlockViewController());
        /// <summary>
        /// Built by ViewControllerFactory on first access. DismissPageViewController clears the
        /// field, so the next access builds a new controller.
        /// </summary>
        private GarageViewController GarageVc => garageVc ?? (garageVc = ViewControllerFactory.CreatePageHolderViewController(this));

        public SceneWireframe(BasicViewControllerFactory basicViewControllerFactory)
        {
            this.basicViewControllerFactory = basicViewControllerFactory;
            Context = new SceneContext();
        }

        /// <summary>
        /// Opens two loading requests, so the loading view appears on the first call and stays
        /// until both KeyStarting and KeyMetagame have gone through DismissLoading.
        /// </summary>
        public void Start(LoadProgressMap loadProgressMap)
        {
            this.loadProgressMap = loadProgressMap;
            PresentLoadingView(KeyStarting);
            PresentLoadingView(KeyMetagame);
        }

        /// <summary>
        /// Destroys each existing view without calling Dismiss first; the fields keep their
        /// references afterwards.
        /// </summary>
        public void Destroy()
        {
            garageVc?.DestroyView();
            rootViewController?.DestroyView();
            loadingViewController?.DestroyView();
            requestVc?.DestroyView();
            tooltipVc?.DestroyView();
        }

        /// <summary>
        /// True until the first root is presented, and true again whenever
        /// DismissRootViewController has cleared the root, for example when PresentMainMenu's new
        /// controller refuses to present.
        /// </summary>
        public bool IsStarting()
        {
            return rootViewController == null;
        }
        
        /// <summary>
        /// Returns at once, without invoking onCompleted, while a garage controller exists.
        /// Otherwise it frees unused assets, loads the garage scene additively and, when loading
        /// finishes, creates and presents the garage controller.
        /// </summary>
        public void PresentPageViewController(Action onCompleted = null)
        {
            if (garageVc != null)
                return;

            Resources.UnloadUnusedAssets();
            SceneManager.LoadSceneAsync("MobileGarage", LoadSceneMode.Additive).completed +=
                operation =>
                {
                    // The lazy getter creates the controller here, once the scene has loaded.
                    GarageVc.Present();
                    onCompleted?.Invoke();
                };
        }

        /// <summary>
        /// Dismisses and destroys the garage controller if there is one, then clears the field so
        /// PresentPageViewController can load it again.
        /// </summary>
        public void DismissPageViewController()
        {
            garageVc?.Dismiss();
            garageVc?.DestroyView();
            garageVc = null;
        }

        /// <summary>
        /// Pushes the state onto the history and replaces the current root screen. It reports
        /// false, and pushes nothing, when the controller refuses to present or when the state is
        /// already on top. A refused or duplicate controller is destroyed at that point, and the
        /// loading request opened under the state's name is dismissed.
        /// </summary>
        public void PresentRootViewController(SceneContext.State state, [NotNull] RootViewController viewController, Action<bool> onCompletion = null)
        {
            if (!viewController.ShouldPresent())
            {
                viewController.DestroyView();
                DismissLoading(state.ToString());
                onCompletion?.Invoke(false);
                return;
            }
            
            // A state that is already on top is handled like a refusal. PresentStore catches its
            // own case earlier and switches tabs instead.
            if (Context.Top() == state)
            {
                viewController.DestroyView();
                DismissLoading(state.ToString());
                onCompletion?.Invoke(false);
                return;
            }
            // The state is pushed before the old root goes, so HandleGarageController further down
            // reads the new top state when it refocuses the camera and updates the back button.
            Context.Push(state);
            
            DismissTooltip();
            DismissRootViewController();

            rootViewController = viewController;
            // The request is dismissed before Present. If it was the last open request, the
            // loading view is gone by the time the new root shows.
            DismissLoading(state.ToString());
            rootViewController.Present();
            HandleGarageController();
            
            AudioManager.Instance.PlayMusicForScene(state);
            onCompletion?.Invoke(true);
        }

        /// <summary>
        /// Refreshes the garage overlay for the new state only when a garage controller already
        /// exists. It checks the field, so it never creates one.
        /// </summary>
        private void HandleGarageController()
        {
            if (garageVc == null)
                return;

            GarageVc.ChangeCameraFocusBasedOnContext();
            GarageVc.UpdateTopBarBackButton();
            GarageVc.ShowTopBar();
        }

        /// <summary>
        /// Goes back one screen. The first Pop discards the current state and the second takes the
        /// previous one, which the matching Present method pushes again. Example: with history
        /// MainMenu, KartSelection, Store, the pops leave MainMenu and return KartSelection, and
        /// PresentKartSelection pushes it back. If that screen refuses to present, OnPresentLast
        /// calls PresentLast again, which pops two more states. None falls back to the main menu,
        /// and states with no case present nothing.
        /// </summary>
        public void PresentLast()
        {
            void OnPresentLast(bool success)
            {
                if (!success)
                {
                    PresentLast();
                }
            }

            Context.Pop();
            var last = Context.Pop();
            switch (last)
            {
                case SceneContext.State.None:
                case SceneContext.State.MainMenu:
                    PresentMainMenu(OnPresentLast);
                    break;
                case SceneContext.State.InventorySelection:
                    PresentInventorySelection(OnPresentLast);
                    break;
                case SceneContext.State.InventoryLevel:
                    PresentInventoryLevel(OnPresentLast);
                    break;
                case SceneContext.State.InventoryRank:
                    PresentInventoryRank(OnPresentLast);
                    break;
                case SceneContext.State.InventoryConsumable:
                    PresentInventoryConsumable(OnPresentLast);
                    break;
                case SceneContext.State.KartSelection:
                    PresentKartSelection(OnPresentLast);
                    break;
                case SceneContext.State.CurrentSPCup:
                    PresentCurrentSPCup(OnPresentLast);
                    break;
                case SceneContext.State.GameModes:
                    PresentGameModes(OnPresentLast);
                    break;
                case SceneContext.State.Story:
                    PresentStory(OnPresentLast);
                    break;
                case SceneContext.State.Store:
                    PresentStore(StoreViewController.StoreTab.Iap, OnPresentLast);
                    break;
                case SceneContext.State.KartShop:
                    PresentKartShop(OnPresentLast);
                    break;
            }
        }

        /// <summary>
        /// Clears the whole history, so the main menu becomes the only state, and dismisses the old
        /// root before building the menu. displayMessage goes to the new controller after
        /// onCompletion has run.
        /// </summary>
        public void PresentMainMenu(Action<bool> onCompletion = null, [CanBeNull] string displayMessage = null)
        {
            PresentLoadingView(SceneContext.State.MainMenu.ToString());
            Context.Clear();
            DismissRootViewController();
            
            var vc = ViewControllerFactory.CreateMainMenuViewController(this);
            PresentRootViewController(SceneContext.State.MainMenu, vc, success =>
            {
                onCompletion?.Invoke(success);
                if (!string.IsNullOrEmpty(displayMessage))
                    vc.ShowMessageFeedback(displayMessage);
            });
        }

        /// <summary>
        /// This method and the similar Present methods below open a loading request named after the
        /// state before building the controller. The loading view therefore covers construction,
        /// and PresentRootViewController dismisses that request whether it presents the controller
        /// or refuses it.
        /// </summary>
        public void PresentUpgrade(string kartId, Action<bool> onCompletion = null)
        {
            PresentLoadingView(SceneContext.State.Upgrade.ToString());
            // kartId is only passed on to the factory.
            var vc = ViewControllerFactory.CreateUpgradeViewController(this, kartId);
            PresentRootViewController(SceneContext.State.Upgrade, vc, success => onCompletion?.Invoke(success));
        }

        public void PresentKartSelection(Action<bool> onCompletion = null)
        {
            PresentLoadingView(SceneContext.State.KartSelection.ToString());
            var vc = ViewControllerFactory.CreateKartSelectionViewController(this);
            PresentRootViewController(SceneContext.State.KartSelection, vc, success => onCompletion?.Invoke(success));
        }

        public void PresentTasks(Action<bool> onCompletion = null)
        {
            PresentLoadingView(SceneContext.State.Tasks.ToString());
            var vc = ViewControllerFactory.CreateTasksViewController(this);
            PresentRootViewController(SceneContext.State.Tasks, vc, success => onCompletion?.Invoke(success));
        }

        public void PresentInventorySelection(Action<bool> onCompletion = null)
        {
            PresentLoadingView(SceneContext.State.InventorySelection.ToString());
            var vc = ViewControllerFactory.CreateInventorySelectionViewController(this);
            PresentRootViewController(SceneContext.State.InventorySelection, vc, success => onCompletion?.Invoke(success));
        }

        public void PresentInventoryLevel(Action<bool> onCompletion = null)
        {
            PresentLoadingView(SceneContext.State.InventoryLevel.ToString());
            var vc = ViewControllerFactory.CreateInventoryLevelItemViewController(this);
            PresentRootViewController(SceneContext.State.InventoryLevel, vc, success => onCompletion?.Invoke(success));
        }

        public void PresentInventoryRank(Action<bool> onCompletion = null)
        {
            PresentLoadingView(SceneContext.State.InventoryRank.ToString());
            var vc = ViewControllerFactory.CreateInventoryRankItemViewController(this);
            PresentRootViewController(SceneContext.State.InventoryRank, vc, success => onCompletion?.Invoke(success));
        }

        public void PresentInventoryConsumable(Action<bool> onCompletion = null)
        {
            PresentLoadingView(SceneContext.State.InventoryConsumable.ToString());
            var vc = ViewControllerFactory.CreateInventoryConsumableItemViewController(this);
            PresentRootViewController(SceneContext.State.InventoryConsumable, vc, success => onCompletion?.Invoke(success));
        }
        
        public void PresentStash(Action<bool> onCompletion = null)
        {
            PresentLoadingView(SceneContext.State.InventoryStash.ToString());
            var vc = ViewControllerFactory.CreateInventoryStashViewController(this);
            PresentRootViewController(SceneContext.State.InventoryStash, vc, success => onCompletion?.Invoke(success));
        }

        public void PresentCurrentSPCup(Action<bool> onCompletion = null)
        {
            PresentLoadingView(SceneContext.State.CurrentSPCup.ToString());
            var vc = ViewControllerFactory.CreateCurrentCupViewController(this);
            PresentRootViewController(SceneContext.State.CurrentSPCup, vc, success => onCompletion?.Invoke(success));
        }

        public void PresentCurrentMPCup(Action<bool> onCompletion = null)
        {
            PresentLoadingView(SceneContext.State.CurrentMPCup.ToString());
            var vc = ViewControllerFactory.CreateCurrentMPCupViewController(this);
            PresentRootViewController(SceneContext.State.CurrentMPCup, vc, success => onCompletion?.Invoke(success));
        }

        public void PresentGameModes(Action<bool> onCompletion = null)
        {
            PresentLoadingView(SceneContext.State.GameModes.ToString());
            var vc = ViewControllerFactory.CreateGameModesViewController(this);
            PresentRootViewController(SceneContext.State.GameModes, vc, success => onCompletion?.Invoke(success));
        }

        public void PresentStory(Action<bool> onCompletion = null)
        {
            PresentLoadingView(SceneContext.State.Story.ToString());
            var vc = ViewControllerFactory.CreateStoryViewController(this);
            PresentRootViewController(SceneContext.State.Story, vc, success => onCompletion?.Invoke(success));
        }

        public void PresentEvents(Action<bool> onCompletion = null)
        {
            PresentLoadingView(SceneContext.State.Events.ToString());
            var vc = ViewControllerFactory.CreateEventsViewController(this);
            PresentRootViewController(SceneContext.State.Events, vc, success => onCompletion?.Invoke(success));
        }

        public void PresentRanked(Action<bool> onCompletion = null)
        {
            PresentLoadingView(SceneContext.State.Ranked.ToString());
            var vc = ViewControllerFactory.CreateRankedViewController(this);
            PresentRootViewController(SceneContext.State.Ranked, vc, success => onCompletion?.Invoke(success));
        }
        
        /// <summary>
        /// When the store is already the top state, only the tab changes: no loading request or
        /// controller is created, and onCompletion is not invoked. The cast needs
        /// CurrentViewController to be the store root, which holds only while no loading controller
        /// is showing, because that one is returned first.
        /// </summary>
        public void PresentStore(StoreViewController.StoreTab openTab = StoreViewController.StoreTab.Iap, Action<bool> onCompletion = null)
        {
            if (Context.Top() == SceneContext.State.Store)
            {
                ((StoreViewController) CurrentViewController).PresentTab(openTab);
                return;
            }
            
            PresentLoadingView(SceneContext.State.Store.ToString());
            var vc = ViewControllerFactory.CreateStoreViewController(this);
            // The tab is chosen on the new controller before it is handed over for presentation.
            vc.PresentTab(openTab);
            PresentRootViewController(SceneContext.State.Store, vc, success => onCompletion?.Invoke(success));
        }

        /// <summary>
        /// The garage top bar is hidden once the attempt ends, whether it succeeded or not.
        /// </summary>
        public void PresentGachaResults(GachaItem gachaItem, Action<bool> onCompletion = null)
        {
            PresentLoadingView(SceneContext.State.GachaResults.ToString());
            var vc = ViewControllerFactory.CreateGachaResultsViewController(this, gachaItem);
            PresentRootViewController(SceneContext.State.GachaResults, vc, success =>
            {
                GarageVc.HideTopBar();
                onCompletion?.Invoke(success);
            });
        }

        /// <summary>
        /// The selection callback, kart list and limit go straight to the factory; this method only
        /// routes the resulting controller.
        /// </summary>
        public void PresentPartySelection(string cupId, List<string> kartIds, Action<List<string>> onFinishSelection, int maxKarts, Action<bool> onCompletion = null)
        {
            PresentLoadingView(SceneContext.State.PartySelection.ToString());
            var vc = ViewControllerFactory.CreatePartySelectionViewController(this, kartIds, onFinishSelection, maxKarts, cupId);
            PresentRootViewController(SceneContext.State.PartySelection, vc, success => onCompletion?.Invoke(success));
        }

        public void PresentKartShop(Action<bool> onCompletion = null)
        {
            PresentLoadingView(SceneContext.State.KartShop.ToString());
            var vc = ViewControllerFactory.CreateKartShopViewController(this);
            PresentRootViewController(SceneContext.State.KartShop, vc, success => onCompletion?.Invoke(success));
        }
        
        /// <summary>
        /// Opens no loading request of its own, so the DismissLoading for Gameplay inside
        /// PresentRootViewController only matters if a caller opened one under that name. The
        /// garage is dismissed afterwards, whatever the result.
        /// </summary>
        public void PresentGameplay(RootViewController vc, Action<bool> onCompletion = null)
        {
            PresentRootViewController(SceneContext.State.Gameplay, vc, success => onCompletion?.Invoke(success));
            DismissPageViewController();
        }

        /// <summary>
        /// Does nothing when there is no root; otherwise it dismisses, destroys and forgets the
        /// root.
        /// </summary>
        private void DismissRootViewController()
        {
            rootViewController?.Dismiss();
            rootViewController?.DestroyView();
            rootViewController = null;
        }
        
        /// <summary>
        /// Only a failure that arrives while no error popup is open builds the popup; later
        /// failures just queue their callbacks. When Try again is pressed, the queue is copied and
        /// cleared before any callback runs, so a callback that fails again starts a fresh popup
        /// and queue. Example: requests A and B fail, one popup shows, and the retry runs A's and
        /// B's callbacks once each.
        /// </summary>
        public void PresentConnectionError(string requesterId, Action errorCallback)
        {
            if (!presentingConnectionError)
            {
                PresentConnectionErrorPopup(() =>
                {
                    var errorCallbacksCopy = new Dictionary<string, List<Action>>(errorCallbacks);
                    errorCallbacks.Clear();
                    foreach (var errorCallbackKv in errorCallbacksCopy)
                    {
                        foreach (var callback in errorCallbackKv.Value)
                        {
                            callback.Invoke();
                        }
                    }
                });
            }

            // A requester that fails twice before the retry gets both callbacks run.
            if (!errorCallbacks.ContainsKey(requesterId))
                errorCallbacks[requesterId] = new List<Action>();
            
            errorCallbacks[requesterId].Add(errorCallback);
        }

        /// <summary>
        /// Drops every pending retry for this requester; a popup that is already shown stays up.
        /// </summary>
        public void CancelConnectionError(string requesterId)
        {
            errorCallbacks.Remove(requesterId);
        }
        
        /// <summary>
        /// Registers requesterId with the barrier, creating a new barrier when none is pending, and
        /// shows the loading controller if it is not up. The barrier is set to complete manually,
        /// so ExecuteTaskCompletion decides when queued completions run.
        /// </summary>
        public void PresentLoadingView(string requesterId)
        {
            if (taskBarrier == null)
            {
                taskBarrier = new TaskBarrier(new List<string> {requesterId});
                taskBarrier.DestroyCompletionAfterExecution();
                taskBarrier.ExecuteCompletionManually();
            }
            else
            {
                taskBarrier.AddTask(requesterId);
            }

            if (loadingViewController == null)
                PresentLoading();
        }

        /// <summary>
        /// Drops the requester's pending connection-error retries first, since its request is over.
        /// A known requester is marked done and its completion is queued; only when CompletedTasks
        /// is true does the loading view close and the queued completions run. Example: Start opens
        /// starting and metagame; dismissing starting holds its completion, and dismissing metagame
        /// closes the view and runs both. An unknown requester has its completion run at once.
        /// </summary>
        public void DismissLoading(string requesterId, Action completion = null)
        {
            CancelConnectionError(requesterId);
            if (taskBarrier != null && taskBarrier.HasTask(requesterId))
            {
                taskBarrier.TaskDone(requesterId);
                taskBarrier.AddCompletion(completion);
                
                if (!taskBarrier.CompletedTasks())
                    return;
                
                if (loadingViewController != null)
                    DismissLoading(ExecuteTaskCompletion);
                else
                    ExecuteTaskCompletion();
            }
            else
            {
                completion?.Invoke();
            }
        }
        
        /// <summary>
        /// Ignored when no loading view is showing. Otherwise it adds the progress to the shared
        /// map and assigns the map again, so the loading controller gets the updated map.
        /// </summary>
        public void AddLoadProgress([NotNull] BRIBEVEL.Kart.App.Loader.ILoadProgress loadProgress)
        {
            if (loadingViewController == null)
                return;
            
            loadProgressMap.AddLoadProgress(loadProgress);
            loadingViewController.LoadProgress = loadProgressMap;
        }

        /// <summary>
        /// Only the root controller is told; overlays and the garage are not.
        /// </summary>
        public void OnApplicationFocus(bool focus)
        {
            rootViewController?.OnApplicationFocus(focus);
        }

        public void OnApplicationPause(bool pause)
        {
            rootViewController?.OnApplicationPause(pause);
        }

        /// <summary>
        /// Sets the flag that PresentConnectionError checks, so only one error popup exists until
        /// its button is pressed. The popup goes over the loading view when there is one, and over
        /// the current root otherwise.
        /// </summary>
        private void PresentConnectionErrorPopup(Action callErrorCallbacks)
        {
            presentingConnectionError = true;
            var popupVc = basicViewControllerFactory.CreateGenericPopupViewController();
            popupVc.Setup("Connection Error", "Unable to connect with the server. Check your internet connection and try again.");
            popupVc.SetupSingleButton("Try again", () =>
            {
                // Closed at once: a popup for a failure that comes during a fade-out would be
                // presented over this one and closed with it.
                popupVc.Close(true, false);
                // Cleared before the callbacks run, so a callback whose request fails again can
                // open a new popup.
                presentingConnectionError = false;
                
                callErrorCallbacks();
            });
            
            if (loadingViewController != null)
                popupVc.PresentOver(loadingViewController);
            else
                popupVc.PresentOver(CurrentViewController);
        }

        /// <summary>
        /// Runs the completions the barrier gathered and drops it, so the next PresentLoadingView
        /// starts a new barrier.
        /// </summary>
        private void ExecuteTaskCompletion()
        {
            taskBarrier?.ExecuteCompletion();
            taskBarrier = null;
        }

        private void PresentLoading()
        {
            if (loadingViewController != null)
                return;
            loadingViewController = basicViewControllerFactory.CreateLoadingViewController(this);
            loadingViewController.Present();
        }

        /// <summary>
        /// Clears the progress map, then removes the loading view and nulls the field before the
        /// completion runs. Code inside the completion therefore sees no loading view, and
        /// CurrentViewController falls back to the root.
        /// </summary>
        private void DismissLoading(Action completion)
        {
            loadProgressMap.Clear();
            
            loadingViewController.Dismiss();
            loadingViewController.DestroyView();
            loadingViewController = null;
            
            completion?.Invoke();
        }
        
        /// <summary>
        /// Reuses one lazily created blocking overlay over the root. AutoDismiss(false) first
        /// detaches it from any earlier parent without destroying it, so repeated calls move the
        /// overlay instead of stacking copies.
        /// </summary>
        public void PresentRequesting(string text = null, bool opaque = false)
        {
            RequestVc.AutoDismiss(false);
            RequestVc.PresentOver(rootViewController);
            RequestVc.Setup(text, opaque);
        }

        public void DismissRequesting()
        {
            RequestVc.Close(false, false);
        }

        /// <summary>
        /// Uses the same detach-then-present pattern as PresentRequesting, applied to the shared
        /// tooltip controller.
        /// </summary>
        void ITooltipPresenter.PresentTooltip(string title, string subtitle, string text)
        {
            TooltipVc.AutoDismiss(false);
            TooltipVc.PresentOver(rootViewController);
            TooltipVc.Setup(title, subtitle, text);
        }

        public void DismissTooltip()
        {
            if (tooltipVc == null)
                return;
            TooltipVc.Close(false, false);
        }

        /// <summary>
        /// Builds a single-button popup like the connection-error one and sets the same flag. A
        /// connection failure that arrives while it is open only queues its callback, and no error
        /// popup appears until this one is closed.
        /// </summary>
        public void PresentPopup(string title, string message, string btnText, Action closeAction = null)
        {
            presentingConnectionError = true;
            var popupVc = basicViewControllerFactory.CreateGenericPopupViewController();
            popupVc.Setup(title, message);
            popupVc.SetupSingleButton(btnText, () =>
            {
                // Closed at once, as the connection-error popup is.
                popupVc.Close(true, false);
                presentingConnectionError = false;
                closeAction?.Invoke();
            });
            
            if (loadingViewController != null)
                popupVc.PresentOver(loadingViewController);
            else
                popupVc.PresentOver(CurrentViewController);
        }
    }
}
