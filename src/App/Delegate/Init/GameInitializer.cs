using System;
using System.Threading.Tasks;
using BRIBEVEL.Kart.App;
using BRIBEVEL.Kart.Client.Gameplay;
using BRIBEVEL.Kart.Client.Metagame;
using BRIBEVEL.Kart.Client.UI.Framework;
using BRIBEVEL.Kart.Utils.AssetBundleLibrary;
using Pitaya;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace BRIBEVEL.Kart.Client.App.Delegate.Init
{
    /// <summary>
    /// One run of the game: builds the player, the server clients, the caches and the screens,
    /// signs in once the asset bundles are loaded, and presents the main menu over the garage.
    /// The server address comes from KART_SERVER_HOST and KART_SERVER_PORT.
    /// </summary>
    public class GameInitializer
    {
        private readonly BasicViewControllerFactory basicVcFactory;
        private readonly SceneWireframe wireframe;
        private readonly Player player;
        private readonly ConfigCollection configCollection;
        private readonly CacheCollection cacheCollection;
        private readonly MetagameClient metagameClient;
        private readonly MetagameClientQueue queue;
        private readonly ClientFactory clientFactory;
        private readonly LoaderClient loaderClient;

        private GameplayAssetsFactory gameplayAssetsFactory;
        private IAssetBundleLibrary assetBundleLibrary;
        private AssetsConfig assetsConfig;
        private RaceController raceController;
        private bool loaded;

        public GameInitializer(IAppDelegate appDelegate, BasicViewControllerFactory basicVcFactory)
        {
            this.basicVcFactory = basicVcFactory;
            wireframe = new SceneWireframe(basicVcFactory);
            player = new Player();
            configCollection = new ConfigCollection();
            cacheCollection = new CacheCollection();

            var host = Environment.GetEnvironmentVariable("KART_SERVER_HOST");
            var port = Environment.GetEnvironmentVariable("KART_SERVER_PORT");
            metagameClient = new MetagameClient(string.IsNullOrEmpty(host) ? "localhost" : host,
                string.IsNullOrEmpty(port) ? 7400 : int.Parse(port), new PitayaClient());
            queue = new MetagameClientQueue(metagameClient);
            queue.SetAfterErrorCallback((code, error) => PresentConnectionError("request failed: " + code + " " + error));
            metagameClient.Connected += client => Load();
            metagameClient.Reconnected += client => Load();
            metagameClient.Failed += client => PresentConnectionError("connection timed out");
            metagameClient.Disconnected += client => PresentConnectionError("disconnected");
            metagameClient.UpdateRequired += client => wireframe.PresentPopup("Update required",
                "A new version of the game is available. Please update to keep playing.", "OK", Application.Quit);
            metagameClient.Maintenance += client => wireframe.PresentPopup("Maintenance",
                "The game is under maintenance. Please try again later.", "Try again", Retry);

            clientFactory = new ClientFactory(appDelegate, metagameClient, queue, configCollection, cacheCollection);
            wireframe.MetagameUtils = new MetagameUtils(cacheCollection, configCollection);
            loaderClient = new LoaderClient(player, clientFactory, cacheCollection, configCollection, wireframe.MetagameUtils);
        }

        /// <summary>
        /// Called once the asset bundles are loaded: on the first start possibly after Initialize,
        /// on a restart before it.
        /// </summary>
        public void Inject(GameplayAssetsFactory gameplayAssetsFactory, IAssetBundleLibrary assetBundleLibrary, AssetsConfig assetsConfig)
        {
            this.gameplayAssetsFactory = gameplayAssetsFactory;
            this.assetBundleLibrary = assetBundleLibrary;
            this.assetsConfig = assetsConfig;
        }

        /// <summary>
        /// Shows the loading view and connects once the barrier's pending tasks (the asset bundles
        /// on the first start) are done.
        /// </summary>
        public void Initialize(InitializationProgress progress, RaceController raceControllerInScene)
        {
            raceController = raceControllerInScene;
            wireframe.Start(progress.progressMap);
            Debug.Log("GameInitializer: loading view presented");

            if (progress.taskBarrier.CompletedTasks())
                Connect();
            else
                progress.taskBarrier.AddCompletion(Connect);
        }

        private void Connect()
        {
            Debug.Log("GameInitializer: asset bundles loaded");
            configCollection.AssetsConfig = assetsConfig;
            var viewFactory = new ViewFactory(assetBundleLibrary, configCollection, cacheCollection);
            wireframe.ViewFactory = viewFactory;
            wireframe.ViewControllerFactory = new ViewControllerFactory(assetBundleLibrary, basicVcFactory,
                gameplayAssetsFactory, configCollection, cacheCollection, viewFactory, clientFactory);
            raceController?.InjectDependencies(true, clientFactory.CreateRaceClientLocal(), assetsConfig);

            metagameClient.Connect();
        }

        /// <summary>
        /// The first load builds the caches; after a reconnect they are only refreshed.
        /// </summary>
        private void Load()
        {
            Debug.Log("GameInitializer: client connected; " + (player.HasServerAccount()
                ? "authenticating player " + player.PublicId : "creating a player"));
            if (loaded)
                loaderClient.Reload(() =>
                {
                    Debug.Log("GameInitializer: player reloaded");
                    cacheCollection.NotifyAll();
                    // Loads lost before the main menu came up are made again; it waits for them.
                    if (wireframe.IsStarting())
                        clientFactory.AsyncRequester.Start();
                }, (code, error) => PresentConnectionError("reload failed: " + code + " " + error));
            else
                loaderClient.Load(OnLoaded, (code, error) => PresentConnectionError("load failed: " + code + " " + error));
        }

        private void OnLoaded()
        {
            loaded = true;
            PlayerProfile.PlayerId = player.PublicId;
            var playerCache = cacheCollection.PlayerCache;
            Debug.Log("GameInitializer: player " + playerCache.Id + " \"" + playerCache.Name + "\" level " + playerCache.Level
                + ", soft " + playerCache.Soft + ", hard " + playerCache.Hard + "; configs loaded, caches filled");

            gameplayAssetsFactory.Inject(configCollection);
            clientFactory.AsyncRequester.Start();
            PresentMainMenu();
        }

        /// <summary>
        /// The main menu's panels read the karts, cups, offers and tasks as soon as it is
        /// presented, so it waits for the AsyncRequester's loads.
        /// </summary>
        private async void PresentMainMenu()
        {
            var requester = clientFactory.AsyncRequester;
            await Task.WhenAll(requester.WaitFor(AsyncRequester.AsyncRequest.CupHistory),
                requester.WaitFor(AsyncRequester.AsyncRequest.CurrentStoryCup),
                requester.WaitFor(AsyncRequester.AsyncRequest.Inventory),
                requester.WaitFor(AsyncRequester.AsyncRequest.Karts),
                requester.WaitFor(AsyncRequester.AsyncRequest.Gacha),
                requester.WaitFor(AsyncRequester.AsyncRequest.Offers),
                requester.WaitFor(AsyncRequester.AsyncRequest.Tasks));
            Debug.Log("GameInitializer: AsyncRequester loads done: " + cacheCollection.KartCache.Karts.Count + " karts, "
                + cacheCollection.StoreCache.AmountAvailableOffers + " offers");

            wireframe.PresentPageViewController(() =>
            {
                wireframe.PresentMainMenu(presented => Debug.Log("GameInitializer: main menu presented over the garage: " + presented));
                wireframe.DismissLoading(SceneWireframe.KeyStarting);
                wireframe.DismissLoading(SceneWireframe.KeyMetagame);
            });
        }

        /// <summary>
        /// One retry at a time: the popup batches the callbacks of one requester, so the earlier
        /// one is dropped.
        /// </summary>
        private void PresentConnectionError(string reason)
        {
            Debug.Log("GameInitializer: " + reason + "; connection error popup");
            wireframe.CancelConnectionError(SceneWireframe.KeyMetagame);
            wireframe.PresentConnectionError(SceneWireframe.KeyMetagame, Retry);
        }

        private void Retry()
        {
            Debug.Log("GameInitializer: try again");
            if (metagameClient.IsConnected)
                Load();
            else if (!metagameClient.IsConnecting)
                metagameClient.Reconnect();
        }

        public void Destroy()
        {
            // A request already sent may still fail after this; its error has no screen to show on.
            queue.SetAfterErrorCallback(null);
            queue.Abort();
            metagameClient.ClearCallbacks();
            metagameClient.Disconnect();
            metagameClient.Destroy();
            wireframe.DismissPageViewController();
            wireframe.Destroy();
            if (SceneManager.GetSceneByName("MobileGarage").isLoaded)
                SceneManager.UnloadSceneAsync("MobileGarage");
        }

        public void OnApplicationFocus(bool focus)
        {
            wireframe.OnApplicationFocus(focus);
        }

        public void OnApplicationPause(bool pause)
        {
            wireframe.OnApplicationPause(pause);
        }
    }
}
