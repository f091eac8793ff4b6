using System;
using System.Collections.Generic;
using System.Linq;
using BRIBEVEL.Kart.Client.Gameplay;
using BRIBEVEL.Kart.Client.Metagame;
using BRIBEVEL.Kart.Utils;
using BRIBEVEL.Kart.Utils.AssetBundleLibrary;
using SimpleJson;
using UnityEngine;
using Object = UnityEngine.Object;
using Track = BRIBEVEL.Kart.Client.Gameplay.Track;

namespace Kart.Tests.Gameplay
{
    /// <summary>
    /// A race's objects as the track scene and RaceFactory make them: a round track (ground,
    /// waypoints with edges, finish line, grid), and karts from GameplayAssetsFactory with the
    /// shipped kart and item data. The track and the prefabs aren't shipped: the track is built
    /// here, and the prefabs are blank placeholders given the colliders the real ones hold.
    /// </summary>
    sealed class RaceSetup : IDisposable
    {
        public const float Radius = 50f;
        public const float Width = 14f;
        const int WaypointCount = 16;

        const string UpgradeJson = """{ "tiers": [ { "ranks": [ { "gainFactor": 1000, "softCost": 0, "neededRankUpItems": {}, "xpToLevelUp": [20, 40] } ] } ] }""";

        const string SceneData = """
            {
              "BaseConfig": { "Acceleration": 12, "Attack": 10, "Defense": 10, "Drift": 10, "Endurance": 100, "Handling": 10, "Mass": 10, "OffRoad": 10, "TopSpeed": 25, "Turbo": 10 },
              "Constants": {
                "AirSteer": 0.3, "DriftSwingForce": 5, "DriftSwingDuration": 0.2, "MaxDriftAngle": 45, "MinDriftAngle": 15, "SidewaysFriction": 0.9,
                "SpringDampening": 50, "SpringForce": 350, "SuspensionDistance": 0.5, "IntervalToUseItems": 0.5, "DelayBeforeSetItem": 1,
                "RescueDelay": 1.5, "MinDriftTime": 0.5, "InvulnerabilityTime": 2, "AITrickChance": 0.3,
                "FrontRaycastSizeBase": 5, "FrontRaycastSizeSpeedModifier": 10, "MaxAngleOfRotation": 30, "MinAngleOfRotation": 2, "ExponentialDecay": 0.9
              }
            }
            """;

        readonly HashSet<GameObject> before = new HashSet<GameObject>(Object.FindObjectsOfType<GameObject>());
        readonly UpgradeConfig upgradeConfig = new UpgradeConfig(UpgradeJson.ToJson<JsonObject>());
        readonly List<Object> prefabs = new List<Object>();

        public readonly AssetsConfig AssetsConfig;
        public readonly GameplayAssetsFactory AssetsFactory;
        public readonly WaypointsContainer Waypoints;
        public readonly FinishLine FinishLine;
        public readonly List<Transform> SpawnPoints;

        public RaceSetup()
        {
            AssetsConfig = LoadAssetsConfig();

            var itemsBundle = ScriptableObject.CreateInstance<ItemsAssetsBundle>();
            JsonUtility.FromJsonOverwrite("""{ "objects": [ { "PoolSize": 1 }, { "PoolSize": 3 } ] }""", itemsBundle);
            var pooled = itemsBundle.Map.ToList();
            pooled[0].Prefab = Prefab<Banana>("Banana");
            pooled[1].Prefab = Prefab<Coin>("Coin");
            prefabs.Add(itemsBundle);

            var kart = Placeholder.Create("RedKart");
            AuthorKart(kart);
            prefabs.Add(kart);

            AssetsFactory = new GameplayAssetsFactory(new Bundle(("Items Assets Bundle", itemsBundle)), new Bundle(("RedKart", kart)));
            AssetsFactory.Inject(new ConfigCollection { AssetsConfig = AssetsConfig, UpgradeConfig = upgradeConfig });

            var track = BuildTrack(2);
            Waypoints = track.GetComponentInChildren<WaypointsContainer>();
            FinishLine = track.GetComponentInChildren<FinishLine>();
            SpawnPoints = track.SpawnPoints;
        }

        /// <summary>
        /// Gives a blank kart prefab the body collider the real ones hold, tagged and layered Kart.
        /// </summary>
        public static void AuthorKart(GameObject prefab)
        {
            prefab.tag = "Kart";
            prefab.layer = LayerMask.NameToLayer("Kart");
            var body = prefab.AddComponent<BoxCollider>();
            body.center = new Vector3(0f, 0.2f, 0f);
            body.size = new Vector3(1.5f, 0.8f, 2.5f);
        }

        /// <summary>
        /// The round track as a track scene holds it, in the active scene: ground, waypoints,
        /// finish line and a grid of that many slots behind the line, two karts abreast.
        /// </summary>
        public static Track BuildTrack(int gridSlots)
        {
            var track = new GameObject("Track").AddComponent<Track>();
            track.SpawnPoints = new List<Transform>();

            var ground = new GameObject("Ground") { layer = LayerMask.NameToLayer("Track") };
            ground.transform.SetParent(track.transform);
            ground.AddComponent<BoxCollider>().size = new Vector3(4f * Radius, 1f, 4f * Radius);
            ground.transform.position = new Vector3(0f, -0.5f, 0f);

            BuildWaypoints().transform.SetParent(track.transform);

            var finish = new GameObject("FinishLine");
            finish.transform.SetParent(track.transform);
            finish.transform.position = new Vector3(Radius, 1f, 0f);
            var line = finish.AddComponent<BoxCollider>();
            line.isTrigger = true;
            line.size = new Vector3(3f * Width, 4f, 1f);
            finish.AddComponent<FinishLine>();

            for (var i = 0; i < gridSlots; i++)
            {
                var spawn = new GameObject("Spawn").transform;
                spawn.SetParent(track.transform);
                spawn.position = new Vector3(Radius + (i % 2 == 0 ? -3f : 3f), 0.5f, -6f * (1 + i / 2));
                track.SpawnPoints.Add(spawn);
            }

            return track;
        }

        /// <summary>
        /// A placeholder item prefab with its component (filled in as if authored) and trigger.
        /// </summary>
        GameObject Prefab<T>(string name) where T : Component
        {
            var prefab = Placeholder.Create(name);
            prefab.GetComponent<T>();
            prefab.AddComponent<SphereCollider>().isTrigger = true;
            prefabs.Add(prefab);
            return prefab;
        }

        /// <summary>
        /// The boot scene's AssetsConfig: attributes and constants as the scene holds them (with
        /// the steering curves), and the data maps loaded from the shipped common bundle.
        /// </summary>
        static AssetsConfig LoadAssetsConfig()
        {
            var library = AssetBundleLibrary.GetInstance();
            var loaded = false;
            library.LoadEssentials(() => loaded = true);
            while (!loaded)
            {
                EngineLoop.Step(0.02f);
            }

            var assetsConfig = new GameObject("AssetsConfig").AddComponent<AssetsConfig>();
            JsonUtility.FromJsonOverwrite(SceneData, assetsConfig);
            AuthorCurves(assetsConfig);
            assetsConfig.Init(library);
            return assetsConfig;
        }

        /// <summary>
        /// The steering curves the boot scene's AssetsConfig holds beside its JSON values.
        /// </summary>
        public static void AuthorCurves(AssetsConfig assetsConfig)
        {
            assetsConfig.Constants.SteerCurve = AnimationCurve.Constant(0f, 100f, 0.15f);
            assetsConfig.Constants.AISteerSmoother = AnimationCurve.Constant(0f, 4f, 1f);
        }

        /// <summary>
        /// Waypoint i sits at angle (i + 1/2) of the circle's 16 parts, counterclockwise from the
        /// finish line at angle 0, with its edges across the track and a trigger reaching well past them.
        /// </summary>
        static WaypointsContainer BuildWaypoints()
        {
            var container = new GameObject("Waypoints");
            container.SetActive(false);
            var waypoints = new List<Waypoint>();
            for (var i = 0; i < WaypointCount; i++)
            {
                var angle = (i + 0.5f) * 2f * Mathf.PI / WaypointCount;
                var outward = new Vector3(Mathf.Cos(angle), 0f, Mathf.Sin(angle));
                var go = new GameObject("Waypoint" + i);
                go.transform.SetParent(container.transform);
                go.transform.position = outward * Radius + Vector3.up * 0.5f;
                go.transform.rotation = Quaternion.LookRotation(new Vector3(-outward.z, 0f, outward.x));
                var trigger = go.AddComponent<BoxCollider>();
                trigger.isTrigger = true;
                trigger.size = new Vector3(3f * Width, 4f, 1f);

                var waypoint = go.AddComponent<Waypoint>();
                waypoint.Sequence = i;
                waypoint.Left = Edge(go, outward * (Radius - Width / 2f));
                waypoint.Right = Edge(go, outward * (Radius + Width / 2f));
                waypoints.Add(waypoint);
            }

            for (var i = 0; i < WaypointCount; i++)
            {
                waypoints[i].Next = new List<Waypoint> { waypoints[(i + 1) % WaypointCount] };
                waypoints[i].Previous = new List<Waypoint> { waypoints[(i + WaypointCount - 1) % WaypointCount] };
            }

            var waypointsContainer = container.AddComponent<WaypointsContainer>();
            waypointsContainer.Waypoints = waypoints;
            container.SetActive(true);
            return waypointsContainer;
        }

        static Transform Edge(GameObject waypoint, Vector3 position)
        {
            var edge = new GameObject("Edge").transform;
            edge.SetParent(waypoint.transform);
            edge.position = position + Vector3.up * 0.5f;
            return edge;
        }

        /// <summary>
        /// A kart made as RaceFactory.CreateKarts makes it, on grid slot `position`.
        /// </summary>
        public GameplayKart CreateKart(string playerId, int position, bool isAI)
        {
            var kartData = new BRIBEVEL.Kart.Client.Metagame.Kart(playerId, AssetsConfig.KartAssets.GetById("RED_KART_T1"), new KartQuality(1, 1, 1, 0), DateTime.MinValue);
            var profile = new GameplayPlayerProfile(playerId, playerId, kartData);
            var kart = AssetsFactory.CreateKart(profile);
            kart.transform.position = SpawnPoints[position - 1].position;
            kart.transform.rotation = SpawnPoints[position - 1].rotation;

            var gameplayKart = kart.GetComponent<GameplayKart>();
            gameplayKart.InitialKartCC = upgradeConfig.CC(profile.Kart.Quality);
            gameplayKart.InitializeWaypointHandler();
            gameplayKart.SetWaypoints(Waypoints);
            gameplayKart.Position = position;
            gameplayKart.IsAI = isAI;
            gameplayKart.PhysicsAttributes.SetupEndurance(profile.Endurance);
            return gameplayKart;
        }

        /// <summary>
        /// Destroys what the race made, as unloading the track scene would.
        /// </summary>
        public void Dispose()
        {
            AssetsFactory.ReleasePools();
            foreach (var go in Object.FindObjectsOfType<GameObject>())
            {
                if (!before.Contains(go) && go.transform.parent == null)
                {
                    Object.Destroy(go);
                }
            }

            prefabs.ForEach(Object.Destroy);
            EngineLoop.Step(0.02f);
        }

        /// <summary>
        /// Stands for an asset bundle: its assets by name, a blank placeholder for any other.
        /// </summary>
        sealed class Bundle : IAssetBundleWrapper
        {
            readonly Dictionary<string, Object> assets;

            public Bundle(params (string name, Object asset)[] assets)
            {
                this.assets = assets.ToDictionary(a => a.name, a => a.asset);
            }

            public AsyncOperation LoadOperation => null;

            public event Action Loaded;

            public Object LoadAsset(string name)
            {
                return assets.TryGetValue(name, out var asset) ? asset : Placeholder.Create(name);
            }

            public bool ContainsScene(string sceneName)
            {
                return false;
            }
        }
    }
}
