/*
 * Boots the game from a Unity component. Awake applies quality settings and the saved global
 * volume, then StartGame brings up audio, the UI camera and the basic view-controller factory
 * before handing off to a GameInitializer. An InitializationProgress tracks startup, and its task
 * barrier holds an "asset_bundles" task until the essential bundles finish loading. At that point
 * the loaded factory, library and config are injected into the initializer. RestartGame tears down
 * the initializer and builds a new one that reuses the already loaded assets, and Unity focus,
 * pause and destroy callbacks go to whichever initializer is current.
 */
using System;
using BRIBEVEL.Kart.App.Loader;
using BRIBEVEL.Kart.Client.App.Delegate.Init;
using BRIBEVEL.Kart.Client.Gameplay;
using BRIBEVEL.Kart.Client.UI.Framework;
using BRIBEVEL.Kart.Utils;
using BRIBEVEL.Kart.Utils.Analytics;
using BRIBEVEL.Kart.Utils.RemoteConfig;
using BRIBEVEL.Kart.Client.UI.Loading;
using UnityEngine;
using Object = UnityEngine.Object;
using BRIBEVEL.Kart.Client.Metagame;
using BRIBEVEL.Kart.Utils.AssetBundleLibrary;

namespace BRIBEVEL.Kart.App
{
    /// <summary>
    /// Pairs a task barrier with a load-progress map, so one object carries both the named tasks
    /// startup waits on and the progress sources collected while loading.
    /// </summary>
    public class InitializationProgress
    {
        public TaskBarrier taskBarrier;
        public LoadProgressMap progressMap;

        public InitializationProgress()
        {
            taskBarrier = new TaskBarrier();
            progressMap = new LoadProgressMap();

            taskBarrier.DestroyCompletionAfterExecution();
        }
    }
    
	public class AppDelegate : MonoBehaviour, IAppDelegate
	{
		[SerializeField] private GameObject uiCameraPrefab;
		[SerializeField] private GameObject audioManagerPrefab;

        [SerializeField] private GameObject loadingViewPrefab;
		[SerializeField] private GameObject genericPopupViewPrefab;
		[SerializeField] private GameObject requestBlockViewPrefab;
		[SerializeField] private GameObject tooltipViewPrefab;

		private BasicViewControllerFactory basicVcFactory;
		private GameplayAssetsFactory gameplayAssetsFactory;
		private IAssetBundleLibrary assetBundleLibrary;
		private AssetsConfig assetsConfig;

		private GameObject uiCameraObj;
		private AudioManager audioManager;
        private GameInitializer gameInitializer;


        private void Awake ()
		{
			Quality.Setup();
			// Volume falls back to 1 when no "global_volume" value has been stored.
			AudioListener.volume = EnvPlayerPrefs.GetFloat ( "global_volume", 1f);
		    RemoteConfigUtils.Updated += () =>
		    {
		    };
            // AssetsConfig must sit on the same GameObject; InitializeAssetBundles calls Init on
            // it once the essential bundles have loaded.
            assetsConfig = GetComponent<AssetsConfig>();

            StartGame();
		}
        private void StartGame()
        {
            AnalyticsUtils.InitialLoadingStarted();
            InitializationProgress initProgress = new InitializationProgress();
            
            // start services
            var audioManagerObject = Instantiate(audioManagerPrefab);
            var audioComponent = audioManagerObject.GetComponent<AudioComponent>();
            
            // AudioManager is a shared instance, so it is initialized here with the component from
            // the freshly spawned prefab.
            AudioManager.Instance.Initialize(audioComponent);
            
            uiCameraObj = Instantiate(uiCameraPrefab);

            basicVcFactory = new BasicViewControllerFactory(loadingViewPrefab, genericPopupViewPrefab, requestBlockViewPrefab, tooltipViewPrefab);

            // Registering the task before loading begins means the barrier counts it as pending
            // until the completion below calls TaskDone.
            initProgress.taskBarrier.AddTask("asset_bundles");
            var assetBundlesLoadInfo = InitializeAssetBundles(() =>
            {
                gameInitializer.Inject(gameplayAssetsFactory, assetBundleLibrary, assetsConfig);
                initProgress.taskBarrier.TaskDone("asset_bundles");
            });
            initProgress.progressMap.AddLoadProgress(assetBundlesLoadInfo);
            
            gameInitializer = new GameInitializer(this, basicVcFactory);
            // The race controller is looked up in the loaded scene at this point; FindObjectOfType
            // returns null if none exists.
            gameInitializer.Initialize(initProgress, FindObjectOfType<RaceController>());
        }

        /// <summary>
        /// Starts loading remote and essential bundles on the shared library and returns the
        /// progress of the essentials; the caller's completion runs only after the gameplay factory
        /// and assets config have been built from the loaded bundles.
        /// </summary>
        private ILoadProgress InitializeAssetBundles(Action completion)
        {
            assetBundleLibrary = AssetBundleLibrary.GetInstance();
            assetBundleLibrary.LoadRemotes();
            return assetBundleLibrary.LoadEssentials(() =>
            {
                gameplayAssetsFactory = new GameplayAssetsFactory(assetBundleLibrary.BundleCommon, assetBundleLibrary.BundleKartPrefabs);
                assetsConfig.Init(assetBundleLibrary);
                completion();
            }); 
        }

		private void OnDestroy ()
		{
            gameInitializer?.Destroy();
        }

        private void OnApplicationFocus ( bool focus )
		{
           gameInitializer?.OnApplicationFocus(focus);
        }

		private void OnApplicationPause ( bool pause )
		{
			gameInitializer?.OnApplicationPause (pause);
		}


        /// <summary>
        /// Restarts without reloading bundles: the new initializer gets the factory, library and
        /// config from the first load, and the fresh progress object has no "asset_bundles" task to
        /// wait on.
        /// </summary>
        void IAppDelegate.RestartGame()
        {
            gameInitializer.Destroy();
            gameInitializer = new GameInitializer(this, basicVcFactory);
            gameInitializer.Inject(gameplayAssetsFactory, assetBundleLibrary, assetsConfig);
            InitializationProgress initProgress = new InitializationProgress();
            gameInitializer.Initialize(initProgress, FindObjectOfType<RaceController>());
        }

    }
}
