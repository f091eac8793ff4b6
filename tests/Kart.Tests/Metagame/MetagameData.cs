/*
 * Supplies the Metagame tests with configs parsed from inline JSON constants and with caches wired
 * to them. PlayerCache gives a level-1 player with empty accounts. InventoryCache joins the given
 * config and player to an ItemFactory. The ItemFactory's AssetsConfig loads everything through
 * CommonBundle, which answers every bundle lookup with one in-memory item data map. Each method
 * builds new objects, so tests share no state through this class.
 */
using System;
using System.Collections.Generic;
using BRIBEVEL.Kart.App.Loader;
using BRIBEVEL.Kart.Client.Gameplay;
using BRIBEVEL.Kart.Client.Metagame;
using BRIBEVEL.Kart.Utils;
using BRIBEVEL.Kart.Utils.AssetBundleLibrary;
using SimpleJson;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Kart.Tests.Metagame
{
    /// <summary>
    /// Configs and caches built the way LoaderClient builds them, from small config JSON.
    /// </summary>
    static class MetagameData
    {
        /// <summary>
        /// rank_a and rank_a_frag are linked in both directions, through fragId and through
        /// rankUpFragments.itemId. The tests rely on these ids and on the first capacity entries: 5
        /// for level items and 2 for rank_a.
        /// </summary>
        const string ItemConfigJson = """
            {
              "attributes": { "levelUp": { "maxInventoryCapacity": [5, 8], "softCostMultiplier": 1 } },
              "levelUp": {
                "lvl_small": { "xp": 10, "sale": { "currencies": { "soft": 5 } } },
                "lvl_big": { "xp": 50, "sale": { "currencies": { "soft": 20 } } }
              },
              "rankUp": {
                "rank_a": { "fragId": "rank_a_frag", "maxCapacity": [2, 3], "fragmentsToConvert": 10, "sale": { "currencies": { "soft": 100 } } }
              },
              "rankUpFragments": { "rank_a_frag": { "itemId": "rank_a" } },
              "consumable": {
                "refill": { "bonus": 5, "tier": 1, "type": "energy", "maxCapacity": 9, "sale": { "currencies": { "soft": 1 } }, "store": { "hard": 10 } }
              }
            }
            """;

        /// <summary>
        /// PlayerCache() builds its PlayerConfig from this JSON.
        /// </summary>
        const string PlayerConfigJson = """
            {
              "maxEnergy": [10, 12], "energyRefreshDuration": 600, "energyRefillCost": { "hard": 15 },
              "xpToLevelUp": [100, 200], "levelUpRewards": [{ "currencies": { "hard": 1 } }, { "currencies": { "hard": 2 } }]
            }
            """;

        /// <summary>
        /// Five cups, two seasons and two series, where the tutorial series points to
        /// season_tutorial and its cups c_t0 and c_t1. Each cup holds one empty reward entry.
        /// </summary>
        const string CupConfigJson = """
            {
              "cups": {
                "c_t0": { "id": "c_t0", "type": "story", "tracks": [{ "name": "GREEN", "laps": 2 }], "energyCostPerRace": 1, "ccRecommended": 0, "rewards": [{}] },
                "c_t1": { "id": "c_t1", "type": "story", "tracks": [{ "name": "GREEN", "laps": 2 }], "energyCostPerRace": 1, "ccRecommended": 0, "rewards": [{}] },
                "c1": { "id": "c1", "type": "story", "tracks": [{ "name": "REDWOOD", "laps": 3 }], "energyCostPerRace": 2, "ccRecommended": 100, "rewards": [{}] },
                "c2": { "id": "c2", "type": "story", "tracks": [{ "name": "REDWOOD", "laps": 3 }], "energyCostPerRace": 2, "ccRecommended": 150, "rewards": [{}] },
                "r1": { "id": "r1", "type": "ranked", "tracks": [{ "name": "GREEN", "laps": 3 }], "energyCostPerRace": 3, "ccRecommended": 200, "rewards": [{}] }
              },
              "seasons": {
                "season_tutorial": { "id": "season_tutorial", "cups": ["c_t0", "c_t1"] },
                "season_summer": { "id": "season_summer", "cups": ["c1", "c2"] }
              },
              "series": {
                "story": { "id": "story", "type": "story", "seasons": ["season_summer"] },
                "tutorial": { "id": "tutorial", "type": "tutorial", "seasons": ["season_tutorial"] }
              },
              "pointsPerPosition": [10, 6, 3], "maxKarts": [3, 5]
            }
            """;

        public static MetagameItemConfig ItemConfig() => new MetagameItemConfig(Json(ItemConfigJson));

        public static GameModesConfig GameModesConfig() => new GameModesConfig(Json(CupConfigJson));

        /// <summary>
        /// Parses the text into a SimpleJson JsonObject through the ToJson extension. This is the
        /// form the config constructors take.
        /// </summary>
        public static JsonObject Json(string text) => text.ToJson<JsonObject>();

        /// <summary>
        /// A level-1 player with no currencies.
        /// </summary>
        public static PlayerCache PlayerCache()
        {
            // The first Player is the client type and the second is the proto. Setting Level to 1
            // with an empty Accounts proto gives the level-1 player with no currencies that the
            // tests count from.
            var playerCache = new PlayerCache(new Player(), new PlayerConfig(Json(PlayerConfigJson)));
            playerCache.UpdateCache(new Protos.Player { Level = 1, Accounts = new Protos.Accounts() });
            return playerCache;
        }

        public static InventoryCache InventoryCache(MetagameItemConfig itemConfig, PlayerCache playerCache)
        {
            // The third and fifth constructor arguments are passed as null. The ItemFactory gets
            // the same itemConfig and playerCache as the cache, so both read one config and one
            // player.
            return new InventoryCache(itemConfig, playerCache, null, new ItemFactory(AssetsConfig(), itemConfig, playerCache), null);
        }

        public static CupCache CupCache()
        {
            // Every dependency of the profile factory is passed as null.
            return new CupCache(GameModesConfig(), new GameplayPlayerProfileFactory(null, null, null));
        }

        /// <summary>
        /// An AssetsConfig on the boot object, given an empty item data map as the common bundle's.
        /// </summary>
        static AssetsConfig AssetsConfig()
        {
            var itemDataMap = ScriptableObject.CreateInstance<MetagameItemDataMapAsset>();
            // Overwrites the fresh asset with an empty types list, so the map holds no per-item
            // entries.
            JsonUtility.FromJsonOverwrite("{ \"data\": { \"types\": [] } }", itemDataMap);
            var assetsConfig = new GameObject("boot").AddComponent<AssetsConfig>();
            // AssetsConfig is added to a new "boot" GameObject and initialised with CommonBundle
            // as its bundle library.
            assetsConfig.Init(new CommonBundle(itemDataMap));
            return assetsConfig;
        }

        /// <summary>
        /// Stands for the loaded bundles: every bundle is this one, which holds the item data map.
        /// </summary>
        class CommonBundle : IAssetBundleLibrary, IAssetBundleWrapper
        {
            readonly Object itemDataMap;

            public CommonBundle(Object itemDataMap) => this.itemDataMap = itemDataMap;

            /// <summary>
            /// Every named bundle is this object, so a lookup in any of them reaches the same
            /// LoadAsset.
            /// </summary>
            public IAssetBundleWrapper BundleCommon => this;
            public IAssetBundleWrapper BundleKartPrefabs => this;
            public IAssetBundleWrapper BundleViewPrefabs => this;
            public IAssetBundleWrapper BundleInitialScenes => this;
            public IDictionary<int, IAssetBundleWrapper> BundlesRemoteScenes { get; } = new Dictionary<int, IAssetBundleWrapper>();
            public AsyncOperation LoadOperation => null;
            /// <summary>
            /// Subscriptions are dropped, so a Loaded handler is never called.
            /// </summary>
            public event Action Loaded { add { } remove { } }

            public void LoadRemotes() { }

            public ILoadProgress LoadEssentials(Action onLoaded)
            {
                // Runs the callback at once, before returning, and then returns no progress
                // object.
                onLoaded();
                return null;
            }

            /// <summary>
            /// Only this exact asset name returns the item data map; any other name gets null.
            /// </summary>
            public Object LoadAsset(string name) => name == "MetagameItem Data Map Asset" ? itemDataMap : null;

            public bool ContainsScene(string sceneName) => false;
        }
    }
}
