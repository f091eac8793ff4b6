/*
 * Builds Unity UI objects for the kart client: each Create method loads a prefab by name from one
 * of two asset bundles, instantiates it (usually under a given parent), fetches its view component
 * and fills it. The data comes from the config collection (sprites, colours, localization keys,
 * prices, upgrade and season data) and from the cache collection (inventory amounts, cup progress,
 * task events, IAP prices). Cup and season builders call the single-cup builders and then attach
 * each cup cell to the season cell. The factory keeps no per-call state beyond the collections and
 * bundles passed in at construction.
 */
using System;
using System.Linq;
using Protos;
using BRIBEVEL.Kart.Client.Gameplay;
using BRIBEVEL.Kart.Client.Metagame;
using BRIBEVEL.Kart.Client.UI.Common;
using BRIBEVEL.Kart.Client.UI.GameModes;
using BRIBEVEL.Kart.Client.UI.Gameplay;
using BRIBEVEL.Kart.Client.UI.Inventory;
using BRIBEVEL.Kart.Client.UI.Store;
using BRIBEVEL.Kart.Client.UI.Tasks.Source.Leaderboard;
using BRIBEVEL.Kart.Client.UI.Tasks.Source.Rewards;
using BRIBEVEL.Kart.Client.UI.Tasks.Source.TaskInfo;
using BRIBEVEL.Kart.Client.UI.Tasks.Source.Tasks;
using BRIBEVEL.Kart.Client.UI.Tutorial;
using BRIBEVEL.Kart.Utils;
using BRIBEVEL.Kart.Utils.AssetBundleLibrary;
using BRIBEVEL.Kart.Utils.RemoteConfig;
using UnityEngine;

namespace BRIBEVEL.Kart.Client.UI.Framework
{
  /// <summary>
  /// Returns components rather than bare GameObjects where a view script exists, so callers can
  /// call Setup-style methods directly; the caller owns the instantiated object and its lifetime.
  /// </summary>
  public class ViewFactory
  {
    /// <summary>
    /// Read for per-player state at call time, so a cell shows inventory or cup progress as cached
    /// when it is created, not later.
    /// </summary>
    readonly CacheCollection cacheCollection;
    readonly ConfigCollection configCollection;

    /// <summary>
    /// UI cell and screen prefabs; kart meshes, materials and pilots come from the separate kart
    /// bundle below.
    /// </summary>
    readonly IAssetBundleWrapper bundleViewPrefabs;
    readonly IAssetBundleWrapper bundleKartPrefabs;


    public ViewFactory (IAssetBundleLibrary assetBundleLibrary, ConfigCollection configCollection, CacheCollection cacheCollection)
    {
      this.configCollection = configCollection;
      this.cacheCollection = cacheCollection;

      // The bundle wrappers are taken once here, so every later Create call loads from the same
      // two bundles.
      bundleViewPrefabs = assetBundleLibrary.BundleViewPrefabs;
      bundleKartPrefabs = assetBundleLibrary.BundleKartPrefabs;
    }

    public GameObject CreateKartView (KartAssetData kartAssetData, bool withPilot = true)
    {
      // The view prefab name is the asset's PrefabName with "View" appended, e.g. PrefabName
      // "Speedster" loads "SpeedsterView".
      var kartView = GameObject.Instantiate (bundleKartPrefabs.LoadAsset (kartAssetData.PrefabName + "View") as GameObject);
      var kartVisuals = kartView.GetComponent<KartVisuals> ();
      kartVisuals.SetMainMaterial (bundleKartPrefabs.LoadAsset (kartAssetData.MaterialName) as Material);

      // Pass withPilot false to show the bare kart; the character prefab is then never loaded.
      if (withPilot) {
        kartVisuals.SetCharacterPilot (bundleKartPrefabs.LoadAsset (kartAssetData.CharacterPrefabName) as GameObject);
      }

      // The kart is put into its idle off-kart pose before being handed back, so callers get it
      // already animating.
      kartView.GetComponent<KartAnimations> ().DoIdleOffKartAnimation ();
      return kartView;
    }

    public GameObject CreateGachaView (string gachaPrefabName)
    {
      return GameObject.Instantiate (bundleViewPrefabs.LoadAsset (gachaPrefabName) as GameObject);
    }

    public MetagameItemCellView CreateMetagameItemCellViewWithValue (Transform cellParent, string itemId, int value)
    {
      var cell = CreateMetagameItemCellView (cellParent);

      // Both the icon sprite and the tint colour are looked up by the same item id.
      cell.SetupWithValue (configCollection.AssetsConfig.MetagameItems.GetItemSprite (itemId), value, configCollection.AssetsConfig.MetagameItems.GetViewColor (itemId));

      return cell;
    }

    public MetagameItemCellView CreateMetagameItemCellViewWithValue (Transform cellParent, string itemId, string value)
    {
      var cell = CreateMetagameItemCellView (cellParent);

      // The numeric slot gets -1 and the displayed text is then supplied by SetValue, for values
      // that are not plain integers.
      cell.SetupWithValue (configCollection.AssetsConfig.MetagameItems.GetItemSprite (itemId), -1, configCollection.AssetsConfig.MetagameItems.GetViewColor (itemId));
      cell.SetValue (value);
      return cell;
    }

    public MetagameItemCellView CreateRewardMetagameItemCellView (Transform cellParent, Item item, string rewardType, int amountToSell)
    {
      var cell = CreateMetagameItemCellView (cellParent);

      // The per-item sale reward for rewardType is scaled by the quantity sold, e.g. 40 per item
      // times 3 sold gives 120.
      var reward = item.SaleReward.ToItemAmountMap ()[rewardType] * amountToSell;

      // Icon comes from the reward type, but the tint colour comes from the item being sold.
      cell.SetupWithValue (configCollection.AssetsConfig.MetagameItems.GetItemSprite (rewardType), reward, configCollection.AssetsConfig.MetagameItems.GetViewColor (item.Id));

      return cell;
    }

    public MetagameItemCellView CreateMetagameItemCellViewWithSaleValue (Transform cellParent, Item item, string rewardType)
    {
      var cell = CreateMetagameItemCellView (cellParent);

      var reward = item.SaleReward.ToItemAmountMap ()[rewardType];

      // Shows the item's own sprite, with the reward type's sprite as a small value icon next to
      // the single-item sale amount.
      cell.SetupWithValueIcon (item.Sprite, reward, configCollection.AssetsConfig.MetagameItems.GetItemSprite (rewardType), configCollection.AssetsConfig.MetagameItems.GetViewColor (item.Id));

      return cell;
    }

    public MetagameItemCellView CreateMetagameItemCellViewWithAmount (Transform cellParent, Item item, int amount)
    {
      var cell = CreateMetagameItemCellView (cellParent);

      // Amount is shown against the item's capacity, as a current/max pair.
      cell.SetupWithAmountAndMax (item.Sprite, amount, item.Capacity);

      return cell;
    }

    public MetagameItemCellView CreateMetagameItemCellViewWithAmount (Transform cellParent, Item item)
    {
      // Overload that reads the current owned amount from the inventory cache instead of taking it
      // from the caller.
      return CreateMetagameItemCellViewWithAmount (cellParent, item, cacheCollection.InventoryCache.GetItemAmount (item.Id));
    }

    public RankUpgradeCellView CreateRankUpgradeCellView (Transform cellParent, RankItem rankItem, Metagame.Kart kart)
    {
      // Passing false keeps the prefab's local layout relative to the new parent instead of
      // preserving its world position.
      var rankUpgradeCellView = GameObject.Instantiate (bundleViewPrefabs.LoadAsset ("RankUpgradeCell") as GameObject, cellParent, false).GetComponent<RankUpgradeCellView> ();

      // The upgrade cost depends on the kart's quality; the map is indexed by rank item id to get
      // how many of this item are required.
      var rankUpgrade = configCollection.UpgradeConfig.Rank (kart.Quality).NeededUpgradeItems ();

      rankUpgradeCellView.Setup (rankItem.Sprite, BRIBEVEL.Kart.Utils.Localization.Get (configCollection.AssetsConfig.MetagameItems.GetTitleKeyForItem (rankItem.Id)), cacheCollection.InventoryCache.GetItemAmount (rankItem.Id), rankUpgrade [rankItem.Id]);

      return rankUpgradeCellView;
    }

    public RankItemCellView CreateRankItemCellView (Transform cellParent, RankItem rankItem)
    {
      var rankItemCellView = GameObject.Instantiate (bundleViewPrefabs.LoadAsset ("RankItemCell") as GameObject, cellParent, false).GetComponent<RankItemCellView> ();

      // Passes both the item sprite and the sprite of its bit type, plus owned amount, capacity
      // and current and maximum bits.
      rankItemCellView.Setup (configCollection.AssetsConfig.MetagameItems.GetItemSprite (rankItem.Id), configCollection.AssetsConfig.MetagameItems.GetItemSprite (rankItem.BitType), BRIBEVEL.Kart.Utils.Localization.Get (configCollection.AssetsConfig.MetagameItems.GetTitleKeyForItem (rankItem.Id)), cacheCollection.InventoryCache.GetItemAmount (rankItem.Id), rankItem.Capacity, rankItem.CurrentBits, rankItem.BitsCapacity);

      return rankItemCellView;
    }

    public ConsumableItemCellView CreateConsumableItemCellView (Transform cellParent, ConsumableItem consumableItem)
    {
      return CreateConsumableItemCellView ("ConsumableItemCell", cellParent, consumableItem);
    }

    public ConsumableItemCellView CreateConsumableItemSelectableCellView (Transform cellParent, ConsumableItem consumableItem)
    {
      return CreateConsumableItemCellView ("ConsumableItemSelectableCell", cellParent, consumableItem);
    }

    /// <summary>
    /// Shared builder for the plain and selectable variants; only the prefab name differs between
    /// them.
    /// </summary>
    ConsumableItemCellView CreateConsumableItemCellView (string prefabVariantName, Transform cellParent, ConsumableItem consumableItem)
    {
      var consumableItemCellView = GameObject.Instantiate (bundleViewPrefabs.LoadAsset (prefabVariantName) as GameObject, cellParent, false).GetComponent<ConsumableItemCellView> ();

      // The localized description is a format string whose first placeholder receives the item's
      // Bonus value.
      consumableItemCellView.Setup (configCollection.AssetsConfig.MetagameItems.GetItemSprite (consumableItem.Id), BRIBEVEL.Kart.Utils.Localization.Get (configCollection.AssetsConfig.MetagameItems.GetTitleKeyForItem (consumableItem.Id)), cacheCollection.InventoryCache.GetItemAmount (consumableItem.Id), consumableItem.Capacity, string.Format (BRIBEVEL.Kart.Utils.Localization.Get (configCollection.AssetsConfig.MetagameItems.GetDescriptionKeyForItem (consumableItem.Id)), consumableItem.Bonus));

      return consumableItemCellView;
    }

    public IapCellView CreateSimpleIapCellView (Transform cellParent, IapItem iap)
    {
      var iapCellView = GameObject.Instantiate (bundleViewPrefabs.LoadAsset ("IapCellView") as GameObject, cellParent, false).GetComponent<IapCellView> ();

      // TryGetItemSprite falls back to a named default shop sprite when the IAP's sprite id has no
      // sprite.
      iapCellView.Setup (iap, configCollection.AssetsConfig.MetagameItems.TryGetItemSprite (iap.SpriteId, "00_shop_default"));

      return iapCellView;
    }

    public OfferCellView CreateOfferIapCellView (Transform cellParent, IapItem iap)
    {
      var offerCellView = GameObject.Instantiate (bundleViewPrefabs.LoadAsset ("OfferCellView") as GameObject, cellParent, false).GetComponent<OfferCellView> ();

      offerCellView.SetupOffer (configCollection.AssetsConfig, iap.Name, iap.GetPrice (), iap.Rewards, iap.SpriteId, null, iap.EndDateTime, false);

      return offerCellView;
    }

    public OfferCellView CreateOfferHardCellView (Transform cellParent, Protos.Offer offer)
    {
      var offerCellView = GameObject.Instantiate (bundleViewPrefabs.LoadAsset ("OfferCellView") as GameObject, cellParent, false).GetComponent<OfferCellView> ();
      // A hard-currency price other than 25 is shown as that number; a price of exactly 25 instead
      // shows the price of the IAP whose id comes from remote config.
      var customPrice = offer.Price.Currencies_ ["hard"] != 25;
      var price = customPrice ? offer.Price.Currencies_ ["hard"].ToString () : cacheCollection.IapCache.GetIap (RemoteConfigUtils.Config.OfferIapId).GetPrice ();

      offerCellView.SetupOffer (configCollection.AssetsConfig, BRIBEVEL.Kart.Utils.Localization.Get (offer.OfferId), price, offer.Rewards.ToRewardMap (), null, null, offer.ExpiresAt.ToDateTime(), false);
      // In the IAP-priced case the currency icon is hidden, since the price string is not a
      // hard-currency amount.
      if (!customPrice) offerCellView.HidePriceIcon ();
      return offerCellView;
    }

    public GachaCellView CreateGachaCellView (Transform cellParent, GachaItem gacha)
    {
      var gachaCellView = GameObject.Instantiate (bundleViewPrefabs.LoadAsset ("GachaCellView") as GameObject, cellParent, false).GetComponent<GachaCellView> ();

      // The fragment sprite is looked up only when the gacha has a non-empty FragmentId; otherwise
      // null is passed.
      gachaCellView.Setup (gacha, configCollection.AssetsConfig.MetagameItems.GetItemSprite (gacha.Gacha.Id), !string.IsNullOrEmpty(gacha.FragmentId) ? configCollection.AssetsConfig.MetagameItems.GetItemSprite (gacha.FragmentId) : null);

      return gachaCellView;
    }

    public ConsumableStoreCellView CreateConsumableStoreCellView (Transform cellParent, ConsumableItem consumable)
    {
      // Only the "hard" entry of the consumable's store price map is used for the cell.
      var consumablePricesMap = configCollection.ItemConfig.GetConsumableStoreValues (consumable.Id);

      var consumableStoreCellView = GameObject.Instantiate (bundleViewPrefabs.LoadAsset ("ConsumableStoreCellView") as GameObject, cellParent, false).GetComponent<ConsumableStoreCellView> ();

      consumableStoreCellView.Setup (configCollection.AssetsConfig.MetagameItems.GetItemSprite (consumable.Id), BRIBEVEL.Kart.Utils.Localization.Get (configCollection.AssetsConfig.MetagameItems.GetTitleKeyForItem (consumable.Id)), string.Format (BRIBEVEL.Kart.Utils.Localization.Get (configCollection.AssetsConfig.MetagameItems.GetDescriptionKeyForItem (consumable.Id)), consumable.Bonus), consumablePricesMap ["hard"]);

      return consumableStoreCellView;
    }

    /// <summary>
    /// Overload of CreateGachaView by parent: this one loads the fixed "GachaView" prefab and
    /// returns its StoreItemsView, unlike the name-based overload that returns the raw GameObject.
    /// </summary>
    public StoreItemsView CreateGachaView (Transform parent)
    {
      return GameObject.Instantiate (bundleViewPrefabs.LoadAsset ("GachaView") as GameObject, parent).GetComponent<StoreItemsView> ();
    }

    public StoreItemsView CreateConsumableItemsView (Transform parent)
    {
      return GameObject.Instantiate (bundleViewPrefabs.LoadAsset ("ConsumableStoreView") as GameObject, parent).GetComponent<StoreItemsView> ();
    }

    public MetagameItemCellView CreateMetagameItemCellView (Transform cellParent)
    {
      return GameObject.Instantiate (bundleViewPrefabs.LoadAsset ("MetagameItemCell") as GameObject, cellParent, false).GetComponent<MetagameItemCellView> ();
    }

    public CellView CreateGachaRewardKartCellView (Transform cellParent, string kartKey, bool isOldKart)
    {
      var gachaRewardCell = GameObject.Instantiate (bundleViewPrefabs.LoadAsset ("GachaKartCell") as GameObject, cellParent, false).GetComponent<MetagameItemCellView> ();

      var kart = configCollection.AssetsConfig.KartAssets.GetById (kartKey);

      // Kart reward cells use the kart's icon and tier from the asset config rather than an item
      // sprite.
      gachaRewardCell.SetupWithSprite (kart.Icon);
      gachaRewardCell.SetupWithTier (kart.Tier);
      // The value panel is shown only for a newly won kart, not for one the player already owned.
      gachaRewardCell.ShowValuePanel (!isOldKart);

      return gachaRewardCell;
    }

    /// <summary>
    /// Private so milestone and rank reward cells are always set up through their own builders
    /// below.
    /// </summary>
    RewardInfoCell CreateRewardInfoCellView (Transform cellParent)
    {
      return GameObject.Instantiate (bundleViewPrefabs.LoadAsset ("RewardInfoCell") as GameObject, cellParent, false).GetComponent<RewardInfoCell> ();
    }

    public RewardStashCell CreateRewardStashCellView (Transform cellParent, string title, string description, ItemAmountMap rewards)
    {
      var cell = GameObject.Instantiate (bundleViewPrefabs.LoadAsset ("StashRewardCell") as GameObject, cellParent, false).GetComponent<RewardStashCell> ();

      cell.Setup (title, description, configCollection.AssetsConfig, rewards);

      return cell;
    }

    public RewardInfoCell CreateMilestoneRewardInfoCellView (Transform cellParent, int milestoneNumber, int points, int milestonePoints, bool hasRewardToClaim, ItemAmountMap rewards)
    {
      var cell = CreateRewardInfoCellView (cellParent);

      cell.SetupMilestone (milestoneNumber, points, milestonePoints, hasRewardToClaim, configCollection.AssetsConfig, rewards);

      return cell;
    }

    public RewardInfoCell CreateRankRewardInfoCellView (Transform cellParent, string title, string userRank, bool hasRewardsToClaim, ItemAmountMap rewards)
    {
      var cell = CreateRewardInfoCellView (cellParent);

      cell.SetupRank (title, userRank, hasRewardsToClaim, configCollection.AssetsConfig, rewards);

      return cell;
    }

    public CellView CreateTaskInfoCellView (Transform cellParent, string desc, string points)
    {
      var taskInfoCellView = GameObject.Instantiate (bundleViewPrefabs.LoadAsset ("TaskInfoCell") as GameObject, cellParent, false).GetComponent<TaskInfoCellView> ();

      taskInfoCellView.Setup (desc, points);

      return taskInfoCellView;
    }

    public CellView CreateLeaderboardCellView (Transform cellParent, string position, string name)
    {
      var leaderboardCellView = GameObject.Instantiate (bundleViewPrefabs.LoadAsset ("LeaderboardCell") as GameObject, cellParent, false).GetComponent<LeaderboardCell> ();

      leaderboardCellView.Setup (name, position);

      return leaderboardCellView;
    }

    public TasksCellView CreateTasksCellView (Transform cellParent, TaskEvent taskEvent, bool hasRewardsToClaim)
    {
      var taskCellView = GameObject.Instantiate (bundleViewPrefabs.LoadAsset ("TaskCell") as GameObject, cellParent, false).GetComponent<TasksCellView> ();

      taskCellView.Setup (taskEvent, configCollection.AssetsConfig, hasRewardsToClaim);

      return taskCellView;
    }

    public MetagameItemCellView CreateGachaRewardItemCellView (Transform cellParent, string rewardType, int rewardAmount)
    {
      var gameObj = GameObject.Instantiate (bundleViewPrefabs.LoadAsset ("MetagameItemCell") as GameObject, cellParent, false);
      // Forces a fixed 268 by 268 size on the shared MetagameItemCell prefab for gacha rewards.
      gameObj.GetComponent<RectTransform> ().sizeDelta = new Vector2 (268, 268);
      var cell = gameObj.GetComponent<MetagameItemCellView> ();
      cell.SetupWithValue (configCollection.AssetsConfig.MetagameItems.GetItemSprite (rewardType), rewardAmount, configCollection.AssetsConfig.MetagameItems.GetViewColor (rewardType));
      return cell;
    }

    public StoryCupCellView CreateStoryCupCell (string id, Action<string, bool> click)
    {
      var storyCupCell = GameObject.Instantiate (bundleViewPrefabs.LoadAsset ("StoryCupCell") as GameObject).GetComponent<StoryCupCellView> ();
      // Only the first character of the localized cup name is passed as the label. No parent is
      // given here, so callers must attach the cell themselves.
      storyCupCell.Setup (id, Localization.Get (id).First ().ToString (), click);
      return storyCupCell;
    }

    public RankedCupCellView CreateRankedCupCell (string id, Action<string> click)
    {
      var rankedCupCell = GameObject.Instantiate (bundleViewPrefabs.LoadAsset ("RankedCupCell") as GameObject).GetComponent<RankedCupCellView> ();
      rankedCupCell.Setup (id, Localization.Get (id).First ().ToString (), click);
      return rankedCupCell;
    }

    public StorySeriesCellView CreateStorySeriesCell (string id, bool selected, Action<string, bool> click)
    {
      var storySeriesCell = GameObject.Instantiate (bundleViewPrefabs.LoadAsset ("StorySeriesCell") as GameObject).GetComponent<StorySeriesCellView> ();
      storySeriesCell.Setup (id, Localization.Get (id).First ().ToString (), click);
      // Locked wins over selected: a locked series shows as locked even when it is the selected
      // one.
      if (cacheCollection.CupCache.Record.IsSeriesLocked (id)) {
        storySeriesCell.SetupLocked ();
      } else if (selected) {
        storySeriesCell.SetupCurrent ();
      } else {
        storySeriesCell.SetupNormal ();
      }
      return storySeriesCell;
    }

    public StorySeasonBaseCellView CreateStorySeasonCell (Transform parent, string seasonId, Action<string, string, bool> click)
    {
      var storySeasonCellobject = GameObject.Instantiate (bundleViewPrefabs.LoadAsset ("StorySeasonCell") as GameObject, parent);
      var season = configCollection.GameModesConfig.SeasonConfig.SeasonById (seasonId);
      var storySeasonCell = storySeasonCellobject.GetComponent<StorySeasonCellView> ();

      storySeasonCell.SetTitle (Localization.Get (season.Id));
      storySeasonCell.SetCompletedVisible (cacheCollection.CupCache.Record.HasCompletedSeason (season.Id, CupStars.One));

      foreach (var cupId in season.CupIds) {
        // The cup's own click is wrapped so the handler also receives the season id.
        var storyCupCell = CreateStoryCupCell (cupId, (string c, bool l) => {
          click?.Invoke (seasonId, c, l);
        });

        // Order of checks matters: locked first, then completed with at least one star (showing
        // its star count), otherwise the cup is the current one.
        if (cacheCollection.CupCache.Record.IsCupLocked (cupId)) {
          storyCupCell.SetupLocked ();
        } else if (cacheCollection.CupCache.Record.HasCompletedCup (cupId, CupStars.One)) {
          storyCupCell.SetupCompleted (cacheCollection.CupCache.Record.GetCupStars (cupId));
        } else {
          storyCupCell.SetupCurrent ();
        }

        storySeasonCell.AddCupCell (storyCupCell.transform);
      }

      return storySeasonCell;
    }
    /// <summary>
    /// The locked prefab carries both the base cell and the locked cell component on the same
    /// object; click is subscribed to the locked-season event.
    /// </summary>
    public StorySeasonBaseCellView CreateStorySeasonLockedCell(Transform parent, string seasonId, Action click)
    {
      var storySeasonCellobject = GameObject.Instantiate(bundleViewPrefabs.LoadAsset("StorySeasonLockedCell") as GameObject, parent);
      var storySeasonCell = storySeasonCellobject.GetComponent<StorySeasonBaseCellView>();
      storySeasonCell.SetTitle(Localization.Get(seasonId));
      var lockedCellView = storySeasonCellobject.GetComponent<StorySeasonLockedCellView>();
      lockedCellView.OnLockedSeason += click;

      return storySeasonCell;
    }
    public StorySeasonCellView CreateEventsCell(string eventName, string[] eventIds, Action<string> click)
    {
      // Colours cups by position: green, white, orange, red for indexes 0 to 3, and white for any
      // later index.
      Color GetColorByIndex(int i)
      {
        switch (i)
        {
          case 0:
            return new Color(0f, 1f, 0f, 1f);
          case 1:
            return new Color(1f, 1f, 1f, 1f);
          case 2:
            return new Color(1f, .65f, 0f, 1f);
          case 3:
            return new Color(1f, 0f, 0f, 1f);
          default:
            return Color.white;
        }
      }
      var storySeasonCell = GameObject.Instantiate(bundleViewPrefabs.LoadAsset("StorySeasonCell") as GameObject).GetComponent<StorySeasonCellView>();
      storySeasonCell.SetTitle(eventName);
      storySeasonCell.SetCompletedVisible(false);
      // Only the events cell is made toggleable; the season and ranked cells leave this unchanged.
      storySeasonCell.SetToggleable(true);
      int index = 0;

      foreach (var cupId in eventIds)
      {
        // The locked flag from the cup cell is dropped; the handler receives only the cup id.
        var storyCupCell = CreateStoryCupCell(cupId, (string c, bool l) => { click?.Invoke(c); });

        if (cacheCollection.CupCache.Record.IsCupLocked(cupId))
        {
          storyCupCell.SetupLocked();
        }
        else if (cacheCollection.CupCache.Record.HasCompletedCup(cupId, CupStars.One))
        {
          storyCupCell.SetupCompleted(cacheCollection.CupCache.Record.GetCupStars(cupId));
        }
        else
        {
          storyCupCell.SetupCurrent();
        }
        // The index advances once per cup, so colours follow the order of eventIds.
        storyCupCell.SetColor(GetColorByIndex(index++));
        storySeasonCell.AddCupCell(storyCupCell.transform);
      }

      return storySeasonCell;
    }

    public StorySeasonCellView CreateRankedCell (string[] rankedIds, Action<string> click)
    {
      var storySeasonCell = GameObject.Instantiate (bundleViewPrefabs.LoadAsset ("StorySeasonCell") as GameObject).GetComponent<StorySeasonCellView> ();
      // The title is the literal "Ranked" and is not passed through localization.
      storySeasonCell.SetTitle ("Ranked");
      storySeasonCell.SetCompletedVisible (false);
      foreach (var cupId in rankedIds) {
        var storyRankedCell = CreateRankedCupCell (cupId, (string c) => {
          click?.Invoke (c);
        });

        storyRankedCell.SetupEndTime (cacheCollection.CupCache.GetCupConfig (cupId).EndDateTime);
        var protoCup = cacheCollection.CupCache.GetCup(storyRankedCell.Id)?.CupProto;
        // A ranked cup counts as active when its proto exists and it is flagged active or has a
        // positive multiplier or streak; with no proto it is inactive.
        var isActive = protoCup != null && (protoCup.Active || protoCup.Progress.Multiplier > 0 || protoCup.Progress.Streak > 0);
        storyRankedCell.SetupActive(isActive);
        var taskEvent = cacheCollection.TaskCache.GetTaskEvent(cacheCollection.CupCache.GetCup(storyRankedCell.Id).Config.TaskId);
        // Rewards are gathered from every source of the cup's task event, and the badge shows how
        // many reward entries there are.
        var rewards = cacheCollection.InventoryCache.GetRewardFromSources(taskEvent.GetAllSources());
        var rewardsIds = rewards.Select(r => r.Id);
        storyRankedCell.SetBadge(rewardsIds.Count());
        storySeasonCell.AddCupCell (storyRankedCell.transform);
      }
      return storySeasonCell;
    }

    public ControllerView CreateControllerView ()
    {
      // The controller prefab name comes from remote config, so the on-screen controller layout
      // can change without a client update.
      var controllerId = RemoteConfigUtils.Config.GameplayController;

      return GameObject.Instantiate (bundleViewPrefabs.LoadAsset (controllerId) as GameObject).GetComponent<ControllerView> ();
    }

    public StartTurboView CreateStartTurboView ()
    {
      return GameObject.Instantiate (bundleViewPrefabs.LoadAsset ("StartTurboView") as GameObject).GetComponent<StartTurboView> ();
    }

    public TutorialHand CreateTutorialHand (Transform parent, RectTransform target)
    {
      var handView = GameObject.Instantiate (bundleViewPrefabs.LoadAsset ("TutorialHand") as GameObject).GetComponent<TutorialHand> ();
      // The hand is created without a parent; Setup receives the parent and the target it should
      // point at.
      handView.Setup (parent, target);
      return handView;
    }

    public KartCellView CreateKartCellView (Transform cellParent, Metagame.Kart kart)
    {
      var kartCellView = GameObject.Instantiate (bundleViewPrefabs.LoadAsset ("KartCellView") as GameObject, cellParent, false).GetComponent<KartCellView> ();
      kartCellView.Setup (kart.AssetData.Icon, kart.CC, kart.Tier);
      return kartCellView;
    }

    public KartSelectionCellView CreateKartSelectionCellView (Transform cellParent, Metagame.Kart kart, bool bestKart, bool upgradable, bool onCooldown)
    {
      var kartCellView = GameObject.Instantiate (bundleViewPrefabs.LoadAsset ("KartSelectionCellView") as GameObject, cellParent, false).GetComponent<KartSelectionCellView> ();
      // Extends the plain kart cell data with the kart name and the best, upgradable and cooldown
      // flags.
      kartCellView.Setup (kart.AssetData.Icon, kart.CC, kart.Tier, kart.AssetData.Name, bestKart, upgradable, onCooldown);
      return kartCellView;
    }
  }
}
