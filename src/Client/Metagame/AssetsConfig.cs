/*
 * Loads four data-map assets from the common asset bundle by name and exposes their Data for
 * karts, tracks, in-race items and metagame items. Init must run before any property is read,
 * because each property dereferences an asset field that only Init assigns. The item sprite list
 * is derived from the loaded item map the first time it is requested.
 */
using System.Collections.Generic;
using System.Linq;
using BRIBEVEL.Kart.Utils;
using BRIBEVEL.Kart.Utils.AssetBundleLibrary;
using UnityEngine;


namespace BRIBEVEL.Kart.Client.Metagame
{
    public class AssetsConfig : MonoBehaviour
    {
        public KartPhysicsAttributes BaseConfig;
        public KartConstants Constants;

        private KartAssetDataMapAsset kartsAssetsAsset;
        private MetagameItemDataMapAsset metagameItemDataAsset;
        private TrackDataMapAsset tracksAsset;
        private ItemDataMapAsset itemsAsset;

        private List<Sprite> itemsSpriteList;

        /// <summary>
        /// The list is built from the item map's values on first access and then cached. Later
        /// changes to Items are not reflected, and the order is whatever order Values enumerates
        /// in.
        /// </summary>
        public List<Sprite> ItemsSpriteList => itemsSpriteList ??= Items.Values.Select(i => i.CircleThumbnail)
                                                                        .ToList();

        public KartAssetDataMap KartAssets => kartsAssetsAsset.Data;
        public TrackDataMap     Tracks     => tracksAsset.Data;
        public ItemDataMap      Items      => itemsAsset.Data;

        public MetagameItemDataMap MetagameItems => metagameItemDataAsset.Data;

        public void Init(IAssetBundleLibrary assetBundleLibrary)
        {
            // The `as` casts give null when an asset is missing or has another type. No error is
            // raised here; it surfaces later, when a property such as KartAssets dereferences the
            // null asset.
            kartsAssetsAsset        = assetBundleLibrary.BundleCommon.LoadAsset("Kart Asset Data Map Asset") as
                KartAssetDataMapAsset;
            metagameItemDataAsset   = assetBundleLibrary.BundleCommon.LoadAsset("MetagameItem Data Map Asset") as
                MetagameItemDataMapAsset;
            tracksAsset             = assetBundleLibrary.BundleCommon.LoadAsset("Track Data Map Asset") as
                TrackDataMapAsset;
            itemsAsset              = assetBundleLibrary.BundleCommon.LoadAsset("Item Data Map Asset") as
                ItemDataMapAsset;
        }
    }
}
