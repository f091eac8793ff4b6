using System;
using System.Collections.Generic;
using System.IO;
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
    /// waypoints with edges, finish line, grid, item boxes), and karts from GameplayAssetsFactory
    /// with the shipped bundles, the boot scene's AssetsConfig and the server's upgrade config.
    /// The track scenes aren't shipped: the track is built here.
    /// </summary>
    sealed class RaceSetup : IDisposable
    {
        public const float Radius = 50f;
        public const float Width = 14f;
        const int WaypointCount = 16;

        readonly HashSet<GameObject> before = new HashSet<GameObject>(Object.FindObjectsOfType<GameObject>());
        readonly UpgradeConfig upgradeConfig = new UpgradeConfig(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data", "configs", "upgrade.json")).ToJson<JsonObject>());

        public readonly AssetsConfig AssetsConfig;
        public readonly GameplayAssetsFactory AssetsFactory;
        public readonly WaypointsContainer Waypoints;
        public readonly FinishLine FinishLine;
        public readonly List<Transform> SpawnPoints;

        public RaceSetup()
        {
            var library = AssetBundleLibrary.GetInstance();
            var loaded = false;
            library.LoadEssentials(() => loaded = true);
            while (!loaded)
            {
                EngineLoop.Step(0.02f);
            }

            AssetsConfig = new GameObject("AssetsConfig").AddComponent<AssetsConfig>();
            JsonUtility.FromJsonOverwrite(File.ReadAllText(Path.Combine(Path.GetDirectoryName(Application.streamingAssetsPath), "BootScene", "AssetsConfig.json")), AssetsConfig);
            AssetsConfig.Init(library);
            AssetsFactory = new GameplayAssetsFactory(library.BundleCommon, library.BundleKartPrefabs);
            AssetsFactory.Inject(new ConfigCollection { AssetsConfig = AssetsConfig, UpgradeConfig = upgradeConfig });

            var track = BuildTrack(2);
            Waypoints = track.GetComponentInChildren<WaypointsContainer>();
            FinishLine = track.GetComponentInChildren<FinishLine>();
            SpawnPoints = track.SpawnPoints;
        }

        /// <summary>
        /// The round track as a track scene holds it, in the active scene: ground, waypoints,
        /// finish line, a grid of that many slots behind the line, two karts abreast, item boxes and
        /// the track's audio.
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
            line.size = new Vector3(2f * Radius, 10f, 1f);
            finish.AddComponent<FinishLine>();

            for (var i = 0; i < gridSlots; i++)
            {
                var spawn = new GameObject("Spawn").transform;
                spawn.SetParent(track.transform);
                spawn.position = new Vector3(Radius + (i % 2 == 0 ? -3f : 3f), 0.5f, -6f * (1 + i / 2));
                track.SpawnPoints.Add(spawn);
            }

            // Two rows of item boxes across the track, an eighth and five eighths of a lap past the line.
            foreach (var angle in new[] { 45f, 225f })
            {
                var across = Quaternion.Euler(0f, -angle, 0f);
                for (var i = 0; i < 4; i++)
                {
                    var box = Authored<ItemBox>("ItemBox", track.transform);
                    box.RespawnTime = 1f;
                    box.transform.position = across * Vector3.right * (Radius + (i - 1.5f) * Width / 4f) + Vector3.up;
                    box.transform.rotation = across;
                    var trigger = box.gameObject.AddComponent<BoxCollider>();
                    trigger.isTrigger = true;
                    trigger.size = new Vector3(Width / 4f, 3f, 3f);
                }
            }

            Authored<TrackAudio>("TrackAudio", track.transform);
            return track;
        }

        /// <summary>
        /// A scene object holding a T, its references filled in as if authored (a placeholder's).
        /// </summary>
        static T Authored<T>(string name, Transform parent) where T : Component
        {
            var prefab = Placeholder.Create(name);
            prefab.GetComponent<T>();
            var placed = Object.Instantiate(prefab, parent).GetComponent<T>();
            Object.Destroy(prefab);
            return placed;
        }

        /// <summary>
        /// Waypoint i sits at angle (i + 1/2) of the circle's 16 parts, counterclockwise from the
        /// finish line at angle 0, with its edges across the track, a trigger from the centre out as far again and
        /// the bots' chances of using an item there.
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
                trigger.size = new Vector3(2f * Radius, 10f, 1f);

                var waypoint = go.AddComponent<Waypoint>();
                waypoint.Sequence = i;
                waypoint.Left = Edge(go, outward * (Radius - Width / 2f));
                waypoint.Right = Edge(go, outward * (Radius + Width / 2f));
                waypoint.ItemChances = new ItemUsageChances { LetBehind = 0.2f, ThrowForwardStraight = 0.2f, ThrowForwardFollow = 0.2f, Consumable = 0.2f, Turbo = 0.2f };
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

            EngineLoop.Step(0.02f);
        }
    }
}
