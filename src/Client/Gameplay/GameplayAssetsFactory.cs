/*
 * Builds racers and pooled gameplay objects from asset bundles. Inject must run before CreateKart,
 * which reads configCollection for upgrade and base physics values. InitPools must run before
 * CreateItem or CreateCoin, which look up pools by prefab name. CreateKart loads the kart prefab,
 * material and pilot from the kart bundle, sets the physics attributes, and passes this factory to
 * the kart's KartItem.
 */
using System.Collections.Generic;
using UnityEngine;
using BRIBEVEL.Kart.Utils;
using BRIBEVEL.Kart.Client.Metagame;
using BRIBEVEL.Kart.Utils.AssetBundleLibrary;

namespace BRIBEVEL.Kart.Client.Gameplay
{
    public class GameplayAssetsFactory
    {
        private readonly IAssetBundleWrapper bundleKartPrefabs;

        private readonly Dictionary<string, ObjectPool> pools = new Dictionary<string, ObjectPool>();

        private readonly ItemsAssetsBundle itemsAssetsBundle;

        private ConfigCollection configCollection;

        public GameplayAssetsFactory(IAssetBundleWrapper bundleCommon, IAssetBundleWrapper bundleKartPrefabs)
        {
            this.bundleKartPrefabs = bundleKartPrefabs;
            this.configCollection = null;

            // Loaded once here; InitPools builds one pool per entry of its Map.
            this.itemsAssetsBundle = bundleCommon.LoadAsset("Items Assets Bundle") as ItemsAssetsBundle;
        }

        public void Inject(ConfigCollection configCollection)
        {
            this.configCollection = configCollection;
        }

        public GameObject CreateKart(GameplayPlayerProfile profile)
        {
            var kart = GameObject.Instantiate(bundleKartPrefabs.LoadAsset(profile.Kart.KartAssetData.PrefabName) as GameObject);
            kart.name = profile.Name;

            var kartVisuals = kart.GetComponent<KartVisuals>();
            kartVisuals.SetMainMaterial(bundleKartPrefabs.LoadAsset(profile.Kart.KartAssetData.MaterialName) as Material);
            kartVisuals.SetCharacterPilot(bundleKartPrefabs.LoadAsset(profile.Kart.KartAssetData.CharacterPrefabName) as GameObject);

            kart.AddComponent<KartWaypointHandler>();

            var gameplayKart = kart.GetComponent<GameplayKart>();
            gameplayKart.PlayerId = profile.PlayerId;
            gameplayKart.SetAttributes(KartPhysicsAttributes.Apply(configCollection.UpgradeConfig, configCollection.AssetsConfig.BaseConfig, profile.Kart.KartAssetData.PhysicsAttributes, profile.Kart.Quality), configCollection.AssetsConfig.Constants);

            // The manual top-speed variation is added after upgrades are applied and saved as the
            // new original, so it becomes part of the baseline. For example, a top speed of 100
            // with a variation of 2.5 becomes 102.5.
            var physicsAttributes = gameplayKart.PhysicsAttributes.GetOriginal();
            physicsAttributes.TopSpeed += profile.Kart.TopSpeedManualVariation;
            gameplayKart.PhysicsAttributes.SaveOriginalAttributes(physicsAttributes);

            kart.GetComponent<KartItem>().InjectDependencies(this, configCollection.AssetsConfig);

            return kart;
        }

        public List<GameObject> CreateItem(ItemData item)
        {
            return CreateFromPool(item.PrefabName, item.SummonCount);
        }

        public List<GameObject> CreateCoin(int count)
        {
            return CreateFromPool("Coin", count);
        }

        private List<GameObject> CreateFromPool(string name, int count)
        {
            List<GameObject> gos = new List<GameObject>();

            // The indexer throws KeyNotFoundException for a name InitPools didn't register. A
            // count of zero or less returns an empty list.
            ObjectPool pool = pools[name];
            for (int i = 0; i < count; i++)
            {
                gos.Add(pool.Get());
            }

            return gos;
        }

        public void InitPools()
        {
            foreach (var prefabData in itemsAssetsBundle.Map)
            {
                Object prefab = prefabData.Prefab;
                string name = prefab.name;

                ObjectPool pool = new ObjectPool(
                    () => GameObject.Instantiate(prefab) as GameObject,
                    name,
                    prefabData.PoolSize,
                    true
                );

                // Pools are keyed by the prefab's object name, so a later entry with the same name
                // replaces the earlier pool.
                pools[name] = pool;
            }
        }

        public void ReleasePools()
        {
            // Each pool is cleared but stays in the dictionary, so its name still resolves
            // afterwards.
            foreach (var pair in pools)
            {
                pair.Value.Clear();
            }
        }
    }
}
