/*
 * Builds a single-player race on the client: it looks up the track, waits for the track's remote
 * scene bundle when needed, swaps the garage scene for the track scene, sets up a RaceController
 * with laps, finish line and cameras, spawns and configures a kart for each racer, and then passes
 * the gameplay view controller to onCompletion. CreateQuickRace and CreateStoryRace differ only in
 * how the racer list is built and in the quickRace flag they pass to CreateClientRace. That flag
 * decides the lap count, the player's endurance, ghost upload and whether the race client must
 * accept the start. Progress of the bundle and scene loads is reported through the returned
 * LoadProgressMap, which keeps filling in after the call returns, because the rest of the work
 * runs in Unity async-operation callbacks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BRIBEVEL.Kart.App.Loader;
using BRIBEVEL.Kart.Client.Metagame;
using BRIBEVEL.Kart.Client.UI.Framework;
using BRIBEVEL.Kart.Client.UI.Gameplay;
using BRIBEVEL.Kart.Client.UI.Loading;
using BRIBEVEL.Kart.Utils;
using BRIBEVEL.Kart.Utils.AssetBundleLibrary;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace BRIBEVEL.Kart.Client.Gameplay
{
    public class RaceFactory
    {
        private readonly ViewControllerFactory viewControllerFactory;
        private readonly GameplayAssetsFactory gameplayAssetsFactory;
        private readonly GameplayPlayerProfileFactory playerProfileFactory;

        private readonly ClientFactory clientFactory;

        private readonly AssetsConfig assetsConfig;
        private readonly UpgradeConfig upgradeConfig;
        private readonly GameModesConfig gameModesConfig;

        private readonly PlayerCache playerCache;
        private readonly KartCache kartCache;
        private readonly CupCache cupCache;

        private readonly IAssetBundleWrapper initialScenesBundle;
        /// <summary>
        /// Remote scene bundles keyed by a track's BundleNumber; a track whose BundleNumber is 0
        /// never looks this dictionary up.
        /// </summary>
        private readonly IDictionary<int, IAssetBundleWrapper> remoteSceneBundles;

        public RaceFactory(ViewControllerFactory viewControllerFactory, GameplayAssetsFactory gameplayAssetsFactory,
            GameplayPlayerProfileFactory playerProfileFactory, ClientFactory clientFactory, AssetsConfig assetsConfig, UpgradeConfig upgradeConfig,
            GameModesConfig gameModesConfig, PlayerCache playerCache, KartCache kartCache, CupCache cupCache, IAssetBundleWrapper initialScenesBundle,
            IDictionary<int, IAssetBundleWrapper> remoteSceneBundles)
        {
            this.viewControllerFactory = viewControllerFactory;
            this.gameplayAssetsFactory = gameplayAssetsFactory;
            this.playerProfileFactory = playerProfileFactory;
            this.clientFactory = clientFactory;
            this.assetsConfig = assetsConfig;
            this.upgradeConfig = upgradeConfig;
            this.gameModesConfig = gameModesConfig;
            this.playerCache = playerCache;
            this.kartCache = kartCache;
            this.cupCache = cupCache;
            this.initialScenesBundle = initialScenesBundle;
            this.remoteSceneBundles = remoteSceneBundles;
        }

        /// <summary>
        /// Returns the progress map at once; the race is assembled later in callbacks, and
        /// onCompletion receives the gameplay view controller once every kart is spawned and the
        /// player's kart is set up.
        /// </summary>
        public ILoadProgress CreateQuickRace(string playerId, string trackId, string playerKartId, int kartCC,
            Func<RaceSpawnPositionContext, int> positionFunc, Protos.BotRacer[] botRacers, SceneWireframe wireframe,
            Action<GameplayViewController> onCompletion)
        {
            var raceClient = clientFactory.CreateRaceClientCup();
            var trackAsset = assetsConfig.Tracks.GetById(trackId);
            var progressMap = new LoadProgressMap();

            // Adds the scene step with zero progress under the same key that CreateClientRace
            // later uses for the real scene load. That load only starts after the garage scene
            // unloads, so without this entry the map would have no scene step until then.
            progressMap.AddLoadProgress(new ZeroLoadProgress("gameplay_scene_progress"));

            // The bundle is awaited only when the track lives in a remote bundle (BundleNumber not
            // 0) that does not yet contain the track's scene; otherwise the race is built at once.
            // A BundleNumber with no entry in remoteSceneBundles makes the indexer throw.
            if (trackAsset.BundleNumber != 0 && !remoteSceneBundles[trackAsset.BundleNumber].ContainsScene(trackAsset.SceneName))
            {
                progressMap.AddLoadProgress(new AsyncOperationProgress(
                    "bundle", remoteSceneBundles[trackAsset.BundleNumber].LoadOperation));

                // Race creation waits for the bundle's Loaded event, so nothing else happens for
                // this race until the bundle has loaded.
                remoteSceneBundles[trackAsset.BundleNumber].Loaded += () =>
                {
                    CreateClientRace(true, progressMap, raceClient, trackAsset, (raceCtx, gameplayVc) => { 
                        // The lambda appends the player's profile after the bot profiles. The
                        // player is therefore the last racer and gets the highest Index in
                        // CreateKarts: with three bots, the player's kart is spawned with Index 4.
                        raceCtx.RaceController.Karts = CreateKarts(playerId, playerProfileFactory.CreateBotProfiles(botRacers.ToList()).Also((botProfiles) =>
                        {
                            var list = botProfiles.ToList();
                            var playerProfile = clientFactory.CreatePlayerProfile(playerKartId);

                            list.Add(playerProfile);

                            return list;
                        }), true, raceCtx, gameplayVc, positionFunc); }, wireframe, onCompletion);
                };
            }
            else
            {
                // Same construction as the deferred branch, run straight away because the track's
                // scene needs no bundle download.
                CreateClientRace(true, progressMap, raceClient, trackAsset, (raceCtx, gameplayVc) => { 
                    raceCtx.RaceController.Karts = CreateKarts(playerId, playerProfileFactory.CreateBotProfiles(botRacers.ToList()).Also((botProfiles) =>
                    {
                        var list = botProfiles.ToList();
                        var playerProfile = clientFactory.CreatePlayerProfile(playerKartId);

                        list.Add(playerProfile);

                        return list;
                    }), true, raceCtx, gameplayVc, positionFunc); }, wireframe, onCompletion);
            }

            return progressMap;
        }

        /// <summary>
        /// Same flow as CreateQuickRace, but with a racer list from the caller, which must include
        /// a profile whose PlayerId equals playerId. quickRace is false here, so the lap count and
        /// the player's endurance come from the current cup, and the race client must accept the
        /// start.
        /// </summary>
        public ILoadProgress CreateStoryRace(string playerId, string trackId, List<GameplayPlayerProfile> racers,
            Func<RaceSpawnPositionContext, int> positionFunc, SceneWireframe wireframe,
            Action<GameplayViewController> onCompletion)
        {
            var raceClient = clientFactory.CreateRaceClientCup();
            var trackAsset = assetsConfig.Tracks.GetById(trackId);
            var progressMap = new LoadProgressMap();

            progressMap.AddLoadProgress(new ZeroLoadProgress("gameplay_scene_progress"));

            if (trackAsset.BundleNumber != 0 && !remoteSceneBundles[trackAsset.BundleNumber].ContainsScene(trackAsset.SceneName))
            {
                progressMap.AddLoadProgress(new AsyncOperationProgress(
                    "bundle", remoteSceneBundles[trackAsset.BundleNumber].LoadOperation));

                remoteSceneBundles[trackAsset.BundleNumber].Loaded += () =>
                {
                    CreateClientRace(false, progressMap, raceClient, trackAsset, (raceCtx, gameplayVc) => { raceCtx.RaceController.Karts = CreateKarts(playerId, racers, false, raceCtx, gameplayVc, positionFunc); }, wireframe, onCompletion);
                };
            }
            else
            {
                CreateClientRace(false, progressMap, raceClient, trackAsset, (raceCtx, gameplayVc) => { raceCtx.RaceController.Karts = CreateKarts(playerId, racers, false, raceCtx, gameplayVc, positionFunc); }, wireframe, onCompletion);
            }

            return progressMap;
        }

        /// <summary>
        /// Swaps scenes and wires up the race. createPlayers runs after the RaceController and
        /// finish line are configured and must assign RaceController.Karts, because the code right
        /// after it searches Karts for the player.
        /// </summary>
        private void CreateClientRace(bool quickRace, LoadProgressMap progressMap, IRaceClient raceClient,
            TrackData trackAsset, Action<RaceContext, GameplayViewController> createPlayers, SceneWireframe wireframe,
            Action<GameplayViewController> onCompletion)
        {
            var gameplayVc = viewControllerFactory.CreateGameplayViewController(wireframe);

            // Teardown for the view controller. It makes GameScene the active scene again before
            // unloading the track scene, then releases the pools that InitPools created below.
            gameplayVc.DestroyGameObjectsCallback = () =>
            {
                SceneManager.SetActiveScene(SceneManager.GetSceneByName("GameScene"));
                SceneManager.UnloadSceneAsync(trackAsset.SceneName);
                gameplayAssetsFactory.ReleasePools();
            };

            // The track scene loads only once the garage scene has finished unloading.
            // UnloadUnusedAssets runs in between, so assets that only the garage referenced are
            // freed before the track loads.
            SceneManager.UnloadSceneAsync("MobileGarage").completed += (_) =>
            {
                Resources.UnloadUnusedAssets();

                var operation = SceneManager.LoadSceneAsync(trackAsset.SceneName, LoadSceneMode.Additive);

                operation.completed += (completedOperation) =>
                {
                    // With the track scene active, GameObjects created from here on, such as the
                    // Vehicles container in CreateKarts, are placed in that scene and go away when
                    // DestroyGameObjectsCallback unloads it.
                    SceneManager.SetActiveScene(SceneManager.GetSceneByName(trackAsset.SceneName));

                    QualitySettings.shadowDistance = 160f;
                    LightmapSettings.lightmapsMode = LightmapsMode.NonDirectional;

                    gameplayAssetsFactory.InitPools();

                    var raceCtx = RaceContext.Create<RaceController>();

                    gameplayVc.RaceController = raceCtx.RaceController;

                    // Quick races always have one lap; cup races use the lap count for the current
                    // cup's track index. MaxLaps must be set before FinishLine.InjectDependencies,
                    // which receives it.
                    raceCtx.RaceController.MaxLaps = quickRace
                        ? 1
                        : gameModesConfig.CupConfig
                            .CupById(cupCache.CurrentCup.CupId)
                            .TrackLaps(cupCache.CurrentCup.TrackIndex);

                    raceCtx.RaceController.TrackId = trackAsset.Id;
                    raceCtx.RaceController.FinishLine = raceCtx.FinishLine;
                    raceCtx.RaceController.CameraManager = raceCtx.CameraManager;

                    raceCtx.RaceController.InjectDependencies(quickRace, raceClient, assetsConfig);
                    raceCtx.FinishLine.InjectDependencies(raceCtx.RaceController.MaxLaps);
                    raceCtx.FinishLine.KartCompletedLap += raceCtx.RaceController.KartCompletedLap;

                    // Tracks without minimap textures leave the view controller's minimap unset.
                    if (raceCtx.MiniMapTextures != null)
                    {
                        gameplayVc.SetMiniMapTextures(
                            raceCtx.MiniMapTextures.MapTexture,
                            raceCtx.MiniMapTextures.KartsTexture);
                    }

                    createPlayers(raceCtx, gameplayVc);


                    // Quick races start locally with ghost upload off. Both branches attach the
                    // waypoint spawner to the first non-AI kart, and First throws if createPlayers
                    // produced no human kart.
                    if (quickRace)
                    {
                        var player = raceCtx.RaceController.Karts.First(k => !k.IsAI);
                        
                        SetWaypointSpawner(player, raceCtx.RaceController);

                        raceCtx.RaceController.UploadGhostAtTheEnd = false;

                        onCompletion(gameplayVc);
                    }
                    else
                    {
                        // Cup races need the race client to accept the start. On success, the
                        // ghost is uploaded at the end only when both the remote config and the
                        // server's uploadGhost flag allow it. On failure, the player goes back to
                        // the main menu with a localized error, and onCompletion is not called.
                        raceClient.StartRace((uploadGhost) =>
                        {
                            var player = raceCtx.RaceController.Karts.First(k => !k.IsAI);
                            
                            SetWaypointSpawner(player, raceCtx.RaceController);

                            raceCtx.RaceController.UploadGhostAtTheEnd = BRIBEVEL.Kart.Utils.RemoteConfig.RemoteConfigUtils.Config.UploadGhostToServer && uploadGhost;

                            onCompletion(gameplayVc);
                        }, () =>
                        {
                            wireframe.PresentPageViewController(() =>
                            {
                                wireframe.PresentMainMenu(null,
                                    Localization.Get("failed_to_start_race"));
                            });
                        });
                    }
                };

                // The real scene progress is registered here, inside the garage-unload callback,
                // so the zero-progress entry the caller added is what the map reports until the
                // garage is gone.
                progressMap.AddLoadProgress(new AsyncOperationProgress(
                    "gameplay_scene_progress", operation));
            };
        }
        
        private void SetWaypointSpawner(GameplayKart playerKart, RaceController raceController)
        {
            var waypointSpawner = playerKart.gameObject.AddComponent<Ghost.GhostingWaypointSpawner>();
            
            waypointSpawner.Setup(raceController);
            waypointSpawner.SetSpawnFrequency(0.25f);
        }

        /// <summary>
        /// Spawns one kart per racer, in list order, at the spawn point chosen by positionFunc. A
        /// kart is set up as the player's when its racer's PlayerId equals playerId, and as an AI
        /// kart otherwise. racers must contain playerId, or Find returns null and reading its Kart
        /// throws.
        /// </summary>
        private List<GameplayKart> CreateKarts(string playerId, List<GameplayPlayerProfile> racers, bool quickRace, RaceContext raceCtx, GameplayViewController gameplayVc, Func<RaceSpawnPositionContext, int> positionFunc)
        {
            // 1-based racer index passed to positionFunc; it follows list order, not starting
            // position.
            int kartCount = 1;
            var vehiclesContainer = new GameObject("Vehicles");
            // The player's CC is the reference for every name tag's Weaker, Similar or Stronger
            // label.
            int playerCC = upgradeConfig.CC(racers.Find(r => r.PlayerId == playerId).Kart.Quality);

            var gameplayKarts = new List<GameplayKart>();

            foreach (var racer in racers)
            {
                var player = gameplayAssetsFactory.CreateKart(racer);

                var position = positionFunc(new RaceSpawnPositionContext
                {
                    Index = kartCount,
                    PlayerId = racer.PlayerId,
                });

                kartCount++;

                // positionFunc must return a 1-based position from 1 to the number of spawn
                // points; position 1 uses SpawnPoints[0].
                var spawnPoint = raceCtx.Track.SpawnPoints[position - 1];

                player.transform.position = spawnPoint.position;
                player.transform.rotation = spawnPoint.rotation;
                player.transform.SetParent(vehiclesContainer.transform);

                var gameplayKart = player.GetComponent<GameplayKart>();

                gameplayKart.InitialKartCC = upgradeConfig.CC(racer.Kart.Quality);
                gameplayKart.InitializeWaypointHandler();
                gameplayKart.SetWaypoints(raceCtx.Waypoints);
                gameplayKart.Position = position;

                var kartPhysics = player.GetComponent<KartPhysics>();

                if (racer.PlayerId == playerId)
                {
                    SetupPlayablePlayData(player, gameplayKart, kartPhysics);
                }
                else
                {
                    SetupNPCPlayData(player, gameplayKart, kartPhysics, racers);
                }

                // Compares another kart's CC with the player's using a ±10 band that is inclusive
                // at both edges. With playerCC 100, a kart at 90 is Weaker, one at 95 or 109 is
                // Similar, and one at 110 is Stronger. The player's own kart always comes out
                // Similar.
                KartComparison GetKartComparison(int playerCC, int compareCC)
                {
                    var diff = compareCC - playerCC;

                    if (diff <= -10) return KartComparison.Weaker;
                    if (diff >= 10) return KartComparison.Stronger;

                    return KartComparison.Similar;
                }

                var kartVisuals = player.GetComponent<KartVisuals>();

                kartVisuals.SetPlayerName(racer.Name, gameplayKart.InitialKartCC,
                    GetKartComparison(playerCC, gameplayKart.InitialKartCC));
                // Only AI karts show a name tag. This reads IsAI, which SetupPlayablePlayData or
                // SetupNPCPlayData has just set, so those calls must stay above this line.
                kartVisuals.SetPlayerNameEnabled(gameplayKart.IsAI);
                kartVisuals.NameFollowCamera = raceCtx.CameraManager.GameplayLookCamera.gameObject;

                gameplayKarts.Add(gameplayKart);
            }

            // Configures the human kart. Endurance is 1000 in quick races, or the current cup's
            // stored endurance for the kart used in this race. The kart also gets drive assist,
            // input and item handlers shared with the view controller, the camera smoother, camera
            // reactions to glider, turbo and off-road events, and the stored handicap.
            void SetupPlayablePlayData(GameObject player, GameplayKart gameplayKart, KartPhysics kartPhysics)
            {
                gameplayKart.IsAI = false;
                gameplayKart.PhysicsAttributes.SetupEndurance(quickRace
                    ? 1000
                    : cupCache.CurrentCup.GetKartStatus(cupCache.CurrentCup.CurrentRaceKartId).Endurance);
                        
                kartPhysics.DriveAssistantOn = true;

                var inputHandler = player.AddComponent<PlayerInputHandler>();

                inputHandler.Controllable = kartPhysics;

                var itemHandler = player.AddComponent<PlayerItemHandler>();

                itemHandler.Controllable = kartPhysics;
                gameplayVc.InputHandler = inputHandler;
                gameplayVc.ItemHandler = itemHandler;
                gameplayVc.PlayerGameplayKart = gameplayKart;
                gameplayVc.PlayerKartPhysics = kartPhysics;

                var cameraSmoother = player.AddComponent<KartCameraSmoother>();

                cameraSmoother.Pivot = kartPhysics.Pivot;
                // The smoother is a new child of the physics transform, added with
                // worldPositionStays false, so it starts at the kart's origin and moves with it.
                // Both the gameplay and end-of-race cameras follow and look at it.
                cameraSmoother.Smoother = new GameObject("CameraSmoother").transform;
                cameraSmoother.Smoother.SetParent(kartPhysics.transform, false);
                cameraSmoother.enabled = true;
                kartPhysics.theCamSmoother = cameraSmoother.Smoother;

                var minimap = player.GetComponent<KartMiniMap>();
                KartAnimations kartAnimations = player.GetComponent<KartAnimations>();

                minimap.SetBackground(false);
                raceCtx.CameraManager.GameplayLookCamera.Follow = cameraSmoother.Smoother;
                raceCtx.CameraManager.GameplayLookCamera.LookAt = cameraSmoother.Smoother;
                raceCtx.CameraManager.EndGameLookCamera.Follow = cameraSmoother.Smoother;
                raceCtx.CameraManager.EndGameLookCamera.LookAt = cameraSmoother.Smoother;
                raceCtx.RaceController.RaceFinishedResults += kartAnimations.OnRaceFinishedResults;
                kartPhysics.GliderTriggered += raceCtx.CameraManager.OnGliderTriggered;
                kartPhysics.TurboTriggered += raceCtx.CameraManager.OnTurboTriggered;
                kartPhysics.TurboOff += raceCtx.CameraManager.OnTurboOff;
                kartPhysics.KartIsOffRoad += raceCtx.CameraManager.OnKartIsOffRoad;
                kartPhysics.KartOutOffRoad += raceCtx.CameraManager.OnKartOutOffRoad;
                gameplayKart.Handicap = playerCache.Handicap;
            }

            // AI karts take their endurance from their own profile, drive without assist, get AI
            // input, item and start-turbo handlers, and show a minimap background.
            void SetupNPCPlayData(GameObject player, GameplayKart gameplayKart, KartPhysics kartPhysics, List<GameplayPlayerProfile> racers)
            {
                gameplayKart.IsAI = true;

                // The profile is matched by the kart's PlayerId; if no profile matches,
                // racerProfile is null and the next line throws.
                var racerProfile = racers.Find(br => br.PlayerId == gameplayKart.PlayerId);

                gameplayKart.PhysicsAttributes.SetupEndurance(racerProfile.Endurance);
                kartPhysics.DriveAssistantOn = false;

                var aiItemHandler = player.AddComponent<AIItemHandler>();

                aiItemHandler.AssetsConfig = assetsConfig;

                var aiInputHandler = player.AddComponent<AIInputHandler>();

                aiInputHandler.Controllable = kartPhysics;

                var aiStartTurboHandler = player.AddComponent<AIStartTurboHandler>();

                aiStartTurboHandler.StartTurbo = kartPhysics.gameObject.GetComponent<StartTurbo>();

                player.GetComponent<KartMiniMap>().SetBackground(true);

                // When the best kart in KartCache has Tier 2 or higher, AI karts keep their full
                // stats; below that tier they are weakened.
                if (kartCache.GetBestKart().Tier >= 2)
                {
                    return;
                }

                // Weakening scales the stored original attributes: top speed by a random factor
                // from 0.4 to 0.65 and each other listed stat to 70%. For example, a top speed of
                // 100 becomes 40 to 65, and an acceleration of 50 becomes 35. The scaled set is
                // saved back as the original, and endurance is then set to 76 percent.
                var original = gameplayKart.PhysicsAttributes.GetOriginal();

                original.TopSpeed *= UnityEngine.Random.Range(.4f, .65f);
                original.Acceleration *= .7f;
                original.Attack *= .7f;
                original.Defense *= .7f;
                original.Endurance *= .7f;
                original.Mass *= .7f;
                original.Turbo *= .7f;
                original.OffRoad *= .7f;

                gameplayKart.PhysicsAttributes.SaveOriginalAttributes(original);
                gameplayKart.PhysicsAttributes.SetEndurancePercentage(76f);
            }

            return gameplayKarts;
        }
    }
}
