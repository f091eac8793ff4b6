/*
 * Builds the client's UI view controllers. Most Create methods load a named prefab from the
 * view-prefab asset bundle, cast it to a Unity GameObject, and pass it to a new controller along
 * with the caches, configs, network clients and scene wireframe that controller needs. Many
 * controllers receive the factory itself, or the CreateGenericPopupVc method group, so they can
 * build further controllers or popups later. Some methods finish setting up the controller after
 * construction before returning it. The Open methods read player or inventory state from the
 * caches, pick a popup, and present it over the wireframe's current view controller.
 */
using BRIBEVEL.Kart.Client.Gameplay;
using BRIBEVEL.Kart.Client.Metagame;
using BRIBEVEL.Kart.Client.UI.Common;
using BRIBEVEL.Kart.Client.UI.Framework;
using BRIBEVEL.Kart.Utils.AssetBundleLibrary;
using TUI = BRIBEVEL.Kart.Client.UI;

namespace BRIBEVEL.Kart.Client.UI.Framework
{
	public partial class ViewControllerFactory
	{
		/// <summary>
		/// Kept for CreateRaceFactory, which needs the initial and remote scene bundles as well as
		/// the view prefabs.
		/// </summary>
		private readonly IAssetBundleLibrary assetBundleLibrary;
		/// <summary>
		/// Used only through CreateGenericPopupVc, so every generic popup built by this factory
		/// comes from this basic factory.
		/// </summary>
		private readonly BasicViewControllerFactory basicFactory;

		/// <summary>
		/// Not used by any controller directly; it is only passed on to each new RaceFactory.
		/// </summary>
		private readonly GameplayAssetsFactory gameplayAssetsFactory;
		private readonly ConfigCollection configCollection;
		private readonly CacheCollection cacheCollection;
		/// <summary>
		/// Builds smaller views. It is passed into many controllers and is also called directly for
		/// the gameplay controller view, the start turbo view and the tutorial hand.
		/// </summary>
		private readonly ViewFactory vFactory;
		private readonly ClientFactory clientFactory;
		/// <summary>
		/// Source of nearly every prefab loaded in this class. A name that is missing from the
		/// bundle, or an asset that is not a GameObject, reaches the controller as null because of
		/// the 'as' cast.
		/// </summary>
		private readonly IAssetBundleWrapper bundleViewPrefabs;

		public ViewControllerFactory(IAssetBundleLibrary assetBundleLibrary,
			BasicViewControllerFactory basicFactory,
			GameplayAssetsFactory gameplayAssetsFactory,
			ConfigCollection configCollection,
			CacheCollection cacheCollection,
			ViewFactory vFactory,
			ClientFactory clientFactory)
		{
			this.assetBundleLibrary = assetBundleLibrary;
			this.basicFactory = basicFactory;
			this.gameplayAssetsFactory = gameplayAssetsFactory;
			this.configCollection = configCollection;
			this.cacheCollection = cacheCollection;
			this.clientFactory = clientFactory;
			this.vFactory = vFactory;

			// Read once here. Every later Create call uses this stored wrapper rather than asking
			// the library again.
			this.bundleViewPrefabs = assetBundleLibrary.BundleViewPrefabs;
		}

		/// <summary>
		/// Private helper used only by CreatePageHolderViewController. Each call loads a new top
		/// bar bound to the given wireframe and to this factory.
		/// </summary>
		private TopBarViewController CreateTopBarViewController(SceneWireframe wireframe)
		{
			return new TopBarViewController(this.bundleViewPrefabs.LoadAsset("TopBarView") as UnityEngine.GameObject,
				this.cacheCollection.PlayerCache, this.configCollection.PlayerConfig, this, wireframe);
		}

		/// <summary>
		/// Private because it is only built as one of the context panels that
		/// CreateMainMenuViewController passes into the main menu.
		/// </summary>
		private TUI.MainMenu.ContextGachaViewController CreateContextGachaViewController(SceneWireframe wireframe)
		{
			return new TUI.MainMenu.ContextGachaViewController(this.bundleViewPrefabs.LoadAsset("ContextGachaView") as UnityEngine.GameObject,
				wireframe, this.cacheCollection.PlayerCache, this.cacheCollection.GachaCache, this.configCollection.AssetsConfig);
		}

		/// <summary>
		/// Takes the widest set of caches and configs among the three context panels built for the
		/// main menu.
		/// </summary>
		private TUI.MainMenu.ContextMetagameViewController CreateContextMetagameViewController(SceneWireframe wireframe)
		{
			return new TUI.MainMenu.ContextMetagameViewController(this.bundleViewPrefabs.LoadAsset("ContextMetagameView") as UnityEngine.GameObject,
				wireframe, this.cacheCollection.PlayerCache, this.cacheCollection.KartCache, this.cacheCollection.InventoryCache, this.cacheCollection.CupCache,
				this.cacheCollection.GachaCache, this.configCollection.AssetsConfig, this.configCollection.GameModesConfig, this.configCollection.UpgradeConfig,
				this.configCollection.ItemConfig);
		}

		/// <summary>
		/// Only the store cache is needed beyond the prefab and wireframe.
		/// </summary>
		private TUI.MainMenu.ContextOfferViewController CreateContextOfferViewController(SceneWireframe wireframe)
		{
			return new TUI.MainMenu.ContextOfferViewController(this.bundleViewPrefabs.LoadAsset("ContextOfferView") as UnityEngine.GameObject,
				wireframe, this.cacheCollection.StoreCache);
		}

		/// <summary>
		/// The CreateGenericPopupVc method group is passed rather than a popup, so the controller
		/// can make a fresh generic popup each time it needs one.
		/// </summary>
		public TUI.MainMenu.ChangeNameViewController CreateChangeNameViewController(SceneWireframe wireframe)
		{
			return new TUI.MainMenu.ChangeNameViewController(this.bundleViewPrefabs.LoadAsset("ChangePlayerNameView") as UnityEngine.GameObject, this.clientFactory.PlayerClient,
				this.cacheCollection.PlayerCache, this.CreateGenericPopupVc, wireframe);
		}

		/// <summary>
		/// The task event is passed through unchanged, together with the inventory and ranking
		/// clients.
		/// </summary>
		public TUI.Tasks.Source.Rewards.RewardsPopupViewController CreateRewardsPopupViewController(SceneWireframe wireframe, TaskEvent taskEvent)
		{
			return new TUI.Tasks.Source.Rewards.RewardsPopupViewController(this.bundleViewPrefabs.LoadAsset("RewardsInfoPopupView") as UnityEngine.GameObject,
				this.vFactory, taskEvent, this.cacheCollection.InventoryCache, this.cacheCollection.PlayerCache, this.clientFactory.InventoryClient, this.clientFactory.RankingClient,
				wireframe);
		}

		/// <summary>
		/// Shares the task event and ranking client with the rewards popup but needs no caches.
		/// </summary>
		public TUI.Tasks.Source.Leaderboard.LeaderboardViewController CreateLeaderBoardPopupViewController(SceneWireframe wireframe, TaskEvent taskEvent)
		{
			return new TUI.Tasks.Source.Leaderboard.LeaderboardViewController(this.bundleViewPrefabs.LoadAsset("LeaderboardView") as UnityEngine.GameObject, this.vFactory, taskEvent,
				this.clientFactory.RankingClient, wireframe);
		}

		/// <summary>
		/// Needs no wireframe; it gets only the prefab, the view factory and the task event.
		/// </summary>
		public TUI.Tasks.Source.TaskInfo.TaskInfoPopupViewController CreateTaskInfoPopupViewController(TaskEvent taskEvent)
		{
			return new TUI.Tasks.Source.TaskInfo.TaskInfoPopupViewController(this.bundleViewPrefabs.LoadAsset("TaskInfoPopup") as UnityEngine.GameObject,
				this.vFactory, taskEvent);
		}

		/// <summary>
		/// Receives this factory so the tasks screen can open the task popups created above.
		/// </summary>
		public TUI.Tasks.Source.Tasks.TasksViewController CreateTasksViewController(SceneWireframe wireframe)
		{
			return new TUI.Tasks.Source.Tasks.TasksViewController(this.bundleViewPrefabs.LoadAsset("TasksView") as UnityEngine.GameObject, this.vFactory, this,
				this.cacheCollection.TaskCache, this.cacheCollection.PlayerCache, this.cacheCollection.InventoryCache, this.clientFactory.InventoryClient, this.clientFactory.TaskClient,
				wireframe);
		}

		/// <summary>
		/// Loads "PageHolderView" and returns a GarageViewController. A new top bar controller is
		/// built for the same wireframe on every call.
		/// </summary>
		public TUI.MainMenu.GarageViewController CreatePageHolderViewController(SceneWireframe wireframe)
		{
			return new TUI.MainMenu.GarageViewController(this.bundleViewPrefabs.LoadAsset("PageHolderView") as UnityEngine.GameObject,
				wireframe, this.vFactory, this.cacheCollection.KartCache, this.configCollection.AssetsConfig, this.CreateTopBarViewController(wireframe));
		}

		/// <summary>
		/// C# evaluates arguments left to right, so the main menu prefab loads first, then the
		/// gacha, metagame and offer context controllers are each built. One call therefore loads
		/// four prefabs.
		/// </summary>
		public TUI.MainMenu.MainMenuViewController CreateMainMenuViewController(SceneWireframe wireframe)
		{
			return new TUI.MainMenu.MainMenuViewController(this.bundleViewPrefabs.LoadAsset("MainMenuView") as UnityEngine.GameObject,
				wireframe, this.cacheCollection.PlayerCache, this, this.clientFactory, this.cacheCollection.GachaCache,
				this.cacheCollection.CupCache, this.cacheCollection.KartCache, this.cacheCollection.StoreCache, this.cacheCollection.TutorialCache,
				this.CreateContextGachaViewController(wireframe), this.CreateContextMetagameViewController(wireframe), this.CreateContextOfferViewController(wireframe));
		}

		/// <summary>
		/// The kart id is passed through unchanged. The popup creator is passed as a method group,
		/// the same way as in the change-name screen.
		/// </summary>
		public TUI.MainMenu.UpgradeViewController CreateUpgradeViewController(SceneWireframe wireframe, string kartId)
		{
			return new TUI.MainMenu.UpgradeViewController(this.bundleViewPrefabs.LoadAsset("UpgradeView") as UnityEngine.GameObject, wireframe, this.cacheCollection.PlayerCache,
				this.vFactory, this, this.clientFactory, this.configCollection.ItemConfig, this.configCollection.UpgradeConfig, this.configCollection.AssetsConfig,
				this.cacheCollection.KartCache, this.cacheCollection.InventoryCache, this.cacheCollection.TutorialCache, this.cacheCollection.StoreCache, kartId, this.CreateGenericPopupVc);
		}

		/// <summary>
		/// Uses the kart config rather than the upgrade config used by most kart-related screens.
		/// </summary>
		public TUI.MainMenu.KartSelectionViewController CreateKartSelectionViewController(SceneWireframe wireframe)
		{
			return new TUI.MainMenu.KartSelectionViewController(this.bundleViewPrefabs.LoadAsset("KartSelectionView") as UnityEngine.GameObject,
				wireframe, this.vFactory, this, this.cacheCollection.KartCache, this.configCollection.KartConfig);
		}

		/// <summary>
		/// Each call builds its own RaceFactory through CreateRaceFactory, so two cup screens never
		/// share one.
		/// </summary>
		public TUI.GameModes.CurrentCupViewController CreateCurrentCupViewController(SceneWireframe wireframe)
		{
			return new TUI.GameModes.CurrentCupViewController(this.bundleViewPrefabs.LoadAsset("CurrentCupView") as UnityEngine.GameObject,
				wireframe, this.cacheCollection.PlayerCache, this.vFactory, this, this.CreateRaceFactory(), this.clientFactory,
				this.configCollection.AssetsConfig, this.configCollection.UpgradeConfig, this.cacheCollection.CupCache, this.cacheCollection.KartCache, this.cacheCollection.InventoryCache,
				this.CreateGenericPopupVc);
		}

		/// <summary>
		/// Loads "RankedCupView". Unlike the current cup screen it also receives the task cache,
		/// and it gets its own new RaceFactory.
		/// </summary>
		public TUI.GameModes.RankedCupViewController CreateCurrentMPCupViewController(SceneWireframe wireframe)
		{
			return new TUI.GameModes.RankedCupViewController(this.bundleViewPrefabs.LoadAsset("RankedCupView") as UnityEngine.GameObject,
				wireframe, this.cacheCollection.PlayerCache, this.vFactory, this, this.CreateRaceFactory(), this.clientFactory,
				this.configCollection.AssetsConfig, this.configCollection.UpgradeConfig, this.cacheCollection.CupCache, this.cacheCollection.TaskCache,
				this.cacheCollection.KartCache, this.cacheCollection.InventoryCache, this.CreateGenericPopupVc);
		}

		/// <summary>
		/// Only caches are passed. The controller receives neither this factory nor any client.
		/// </summary>
		public TUI.GameModes.GameModesViewController CreateGameModesViewController(SceneWireframe wireframe)
		{
			return new TUI.GameModes.GameModesViewController(this.bundleViewPrefabs.LoadAsset("GameModesView") as UnityEngine.GameObject,
				wireframe, this.cacheCollection.KartCache, this.cacheCollection.CupCache,
				this.cacheCollection.PlayerCache);
		}

		/// <summary>
		/// Receives the game modes config and tutorial cache on top of the usual player, cup and
		/// kart caches.
		/// </summary>
		public TUI.GameModes.StoryViewController CreateStoryViewController(SceneWireframe wireframe)
		{
			return new TUI.GameModes.StoryViewController(this.bundleViewPrefabs.LoadAsset("StoryView") as UnityEngine.GameObject, wireframe, this.cacheCollection.PlayerCache,
				this.vFactory, this, this.clientFactory, this.configCollection.AssetsConfig, this.configCollection.GameModesConfig, this.cacheCollection.CupCache, this.cacheCollection.KartCache,
				this.cacheCollection.TutorialCache);
		}

		/// <summary>
		/// Receives the whole client factory, so the controller chooses which clients to use.
		/// </summary>
		public TUI.GameModes.EventsViewController CreateEventsViewController(SceneWireframe wireframe)
		{
			return new TUI.GameModes.EventsViewController(this.bundleViewPrefabs.LoadAsset("EventsView") as UnityEngine.GameObject, wireframe, this.vFactory, this,
				this.clientFactory, this.configCollection.GameModesConfig, this.cacheCollection.CupCache, this.cacheCollection.PlayerCache, this.cacheCollection.KartCache);
		}

		/// <summary>
		/// Receives the whole client factory and also the task and inventory clients pulled from it
		/// as separate arguments.
		/// </summary>
		public TUI.GameModes.RankedViewController CreateRankedViewController(SceneWireframe wireframe)
		{
			return new TUI.GameModes.RankedViewController(this.bundleViewPrefabs.LoadAsset("RankedView") as UnityEngine.GameObject, wireframe, this.vFactory, this,
				this.clientFactory, this.configCollection.GameModesConfig, this.cacheCollection.PlayerCache, this.cacheCollection.CupCache, this.cacheCollection.KartCache,
				this.cacheCollection.TaskCache, this.clientFactory.TaskClient, this.cacheCollection.InventoryCache, this.clientFactory.InventoryClient);
		}

		/// <summary>
		/// Only the kart client is taken from the client factory.
		/// </summary>
		public TUI.KartShop.KartShopViewController CreateKartShopViewController(SceneWireframe wireframe)
		{
			return new TUI.KartShop.KartShopViewController(this.bundleViewPrefabs.LoadAsset("KartShopView") as UnityEngine.GameObject, wireframe, this, this.vFactory, 
				this.cacheCollection.KartCache, this.cacheCollection.PlayerCache, this.configCollection.KartConfig, this.configCollection.AssetsConfig, this.configCollection.UpgradeConfig,
				this.clientFactory.KartClient);
		}

		/// <summary>
		/// The lightest inventory screen: prefab, wireframe and inventory cache only.
		/// </summary>
		public TUI.Inventory.InventorySelectionViewController CreateInventorySelectionViewController(SceneWireframe wireframe)
		{
			return new TUI.Inventory.InventorySelectionViewController(this.bundleViewPrefabs.LoadAsset("InventorySelectionView") as UnityEngine.GameObject, wireframe, this.cacheCollection.InventoryCache);
		}

		/// <summary>
		/// Receives the item config for level items, while the consumable variant below gets the
		/// assets config instead.
		/// </summary>
		public TUI.Inventory.InventoryLevelItemViewController CreateInventoryLevelItemViewController(SceneWireframe wireframe)
		{
			return new TUI.Inventory.InventoryLevelItemViewController(this.bundleViewPrefabs.LoadAsset("InventoryLevelItemView") as UnityEngine.GameObject,
				wireframe, this.cacheCollection.PlayerCache, this.vFactory, this.clientFactory, this.configCollection.ItemConfig, this.cacheCollection.InventoryCache);
		}

		/// <summary>
		/// Receives this factory so the rank item screen can open further controllers.
		/// </summary>
		public TUI.Inventory.InventoryRankItemViewController CreateInventoryRankItemViewController(SceneWireframe wireframe)
		{
			return new TUI.Inventory.InventoryRankItemViewController(this.bundleViewPrefabs.LoadAsset("InventoryRankItemView") as UnityEngine.GameObject, wireframe, this.vFactory, this,
				this.cacheCollection.InventoryCache);
		}

		/// <summary>
		/// Receives both the factory and the client factory alongside the assets config.
		/// </summary>
		public TUI.Inventory.InventoryConsumableItemViewController CreateInventoryConsumableItemViewController(SceneWireframe wireframe)
		{
			return new TUI.Inventory.InventoryConsumableItemViewController(this.bundleViewPrefabs.LoadAsset("InventoryConsumableItemView") as UnityEngine.GameObject,
				wireframe, this.cacheCollection.PlayerCache, this.vFactory, this, this.clientFactory, this.configCollection.AssetsConfig, this.cacheCollection.InventoryCache);
		}

		/// <summary>
		/// The results controller is built lazily through the lambda. Each call of that lambda
		/// loads "ResultsView" again and creates a new controller that captures this wireframe.
		/// </summary>
		public TUI.Gameplay.GameplayViewController CreateGameplayViewController(SceneWireframe wireframe)
		{
			var viewController = new TUI.Gameplay.GameplayViewController(this.bundleViewPrefabs.LoadAsset("GameplayView") as UnityEngine.GameObject,
				wireframe, () => new TUI.Gameplay.ResultsViewController(this.bundleViewPrefabs.LoadAsset("ResultsView") as UnityEngine.GameObject, wireframe, this, this.cacheCollection.CupCache, this.configCollection.GameModesConfig),
				this.configCollection.AssetsConfig, this.cacheCollection.CupCache, this.cacheCollection.PlayerCache);
			// The controller view and the start turbo view are attached after construction, so a
			// caller receives a gameplay controller that already has both.
			viewController.SetControllerView(this.vFactory.CreateControllerView());
			viewController.SetStartTurboView(this.vFactory.CreateStartTurboView());
			return viewController;
		}

		/// <summary>
		/// Receives the task cache as well, next to the inventory cache and item config.
		/// </summary>
		public TUI.Inventory.InventoryStashViewController CreateInventoryStashViewController(SceneWireframe wireframe)
		{
			return new TUI.Inventory.InventoryStashViewController(this.bundleViewPrefabs.LoadAsset("InventoryStashView") as UnityEngine.GameObject, wireframe,
				this.cacheCollection.PlayerCache, this.cacheCollection.TaskCache, this.vFactory, this.clientFactory, this.cacheCollection.InventoryCache, this.configCollection.ItemConfig);
		}

		/// <summary>
		/// The item list is passed as given. CreateConsumeItemPopupViewController is called with a
		/// list filtered to the wanted consumable types by OpenEndurancePopup and OpenRebuildPopup.
		/// </summary>
		public TUI.Inventory.ConsumeItemPopupViewController CreateConsumeItemPopupViewController(System.Collections.Generic.List<ConsumableItem> items)
		{
			return new TUI.Inventory.ConsumeItemPopupViewController(this.bundleViewPrefabs.LoadAsset("ConsumeItemPopupView") as UnityEngine.GameObject, this.cacheCollection.InventoryCache, this.vFactory, items);
		}

		/// <summary>
		/// The sale item id is passed through; the client factory lets the popup carry out the
		/// sale.
		/// </summary>
		public TUI.Inventory.SellPopupViewController CreateSellPopupViewController(string saleItemId)
		{
			return new TUI.Inventory.SellPopupViewController(this.bundleViewPrefabs.LoadAsset("SellPopupView") as UnityEngine.GameObject, this.configCollection.AssetsConfig,
				this.cacheCollection.InventoryCache, this.clientFactory, this.vFactory, saleItemId);
		}

		public TUI.Inventory.ItemInformationPopupViewController CreateItemInformationPopupViewController(string itemId, System.Action onSellClick)
		{
			// Only the sell callback goes to the constructor. All visible content is filled in by
			// Setup below.
			var vc = new TUI.Inventory.ItemInformationPopupViewController(this.bundleViewPrefabs.LoadAsset("ItemInformationPopupView") as UnityEngine.GameObject, onSellClick);
			// The sprite, the title key and the description key are all looked up by the same item
			// id in the metagame item assets. Both keys are then turned into text through the
			// localization lookup.
			vc.Setup(this.configCollection.AssetsConfig.MetagameItems.GetItemSprite(itemId),
				Utils.Localization.Get(this.configCollection.AssetsConfig.MetagameItems.GetTitleKeyForItem(itemId)),
				Utils.Localization.Get(this.configCollection.AssetsConfig.MetagameItems.GetDescriptionKeyForItem(itemId)));

			return vc;
		}

		/// <summary>
		/// Content is not set here. Both OpenEndurancePopup and OpenRebuildPopup call
		/// SetupConsumable and SetupForCupItem on the result.
		/// </summary>
		public TUI.Store.BuyItemPopupViewController CreateBuyItemPopupViewController(SceneWireframe wireframe)
		{
			return new TUI.Store.BuyItemPopupViewController(this.bundleViewPrefabs.LoadAsset("BuyItemPopupView") as UnityEngine.GameObject, wireframe,
				this, this.cacheCollection.InventoryCache);
		}

		/// <summary>
		/// The consumable id selects the item to buy. The factory is passed so the popup can open
		/// further controllers.
		/// </summary>
		public TUI.Store.BuyConsumableItemPopupViewController CreateBuyConsumableItemPopupViewController(SceneWireframe wireframe, string consumableId)
		{
			return new TUI.Store.BuyConsumableItemPopupViewController(this.bundleViewPrefabs.LoadAsset("BuyConsumableItemPopupView") as UnityEngine.GameObject, wireframe,
				this.configCollection.AssetsConfig, this.cacheCollection.PlayerCache, this.cacheCollection.InventoryCache, this.clientFactory, this, consumableId);
		}

		/// <summary>
		/// Receives the store and tutorial caches only, plus this factory for its sub-stores.
		/// </summary>
		public TUI.Store.StoreViewController CreateStoreViewController(SceneWireframe wireframe)
		{
			return new TUI.Store.StoreViewController(this.bundleViewPrefabs.LoadAsset("StoreView") as UnityEngine.GameObject, wireframe, this, this.cacheCollection.StoreCache, this.cacheCollection.TutorialCache);
		}

		/// <summary>
		/// A new ItemFactory is built on every call. The item types filter which consumables the
		/// store shows, and the view is placed under the given parent transform.
		/// </summary>
		public TUI.Store.ConsumableStoreViewController CreateConsumableStoreViewController(SceneWireframe wireframe, UnityEngine.Transform parent, string[] itemTypes)
		{
			return new TUI.Store.ConsumableStoreViewController(this.bundleViewPrefabs.LoadAsset("ConsumableStoreView") as UnityEngine.GameObject, wireframe,
				parent, this, this.vFactory, new ItemFactory(this.configCollection.AssetsConfig, this.configCollection.ItemConfig, this.cacheCollection.PlayerCache), this.configCollection.ItemConfig, itemTypes);
		}

		/// <summary>
		/// Placed under the given parent transform, like the other embedded store panels.
		/// </summary>
		public TUI.Store.GachaViewController CreateGachaViewController(SceneWireframe wireframe, UnityEngine.Transform parent)
		{
			return new TUI.Store.GachaViewController(this.bundleViewPrefabs.LoadAsset("GachaView") as UnityEngine.GameObject, wireframe, parent, this.vFactory, this,
				this.cacheCollection.PlayerCache, this.cacheCollection.GachaCache, this.cacheCollection.TutorialCache);
		}


		/// <summary>
		/// The currency type defaults to "hard" when the caller omits it, and is passed through
		/// unchanged.
		/// </summary>
		public TUI.Store.IapStoreViewController CreateIapStoreViewController(SceneWireframe wireframe, UnityEngine.Transform parent, string currencyType = "hard")
		{
			return new TUI.Store.IapStoreViewController(this.bundleViewPrefabs.LoadAsset("IapStoreView") as UnityEngine.GameObject, wireframe, parent, this.vFactory, this.cacheCollection.IapCache,
				this.cacheCollection.PlayerCache, this.cacheCollection.InventoryCache, currencyType);
		}

		/// <summary>
		/// Needs both the store cache and the IAP cache, and receives the store client taken from
		/// the client factory.
		/// </summary>
		public TUI.Store.OfferStoreViewController CreateOfferStoreViewController(SceneWireframe wireframe, UnityEngine.Transform parent)
		{
			return new TUI.Store.OfferStoreViewController(this.bundleViewPrefabs.LoadAsset("OfferStoreView") as UnityEngine.GameObject, wireframe, parent, this.vFactory, this,
				this.cacheCollection.PlayerCache, this.cacheCollection.StoreCache, this.cacheCollection.IapCache, this.cacheCollection.InventoryCache, this.clientFactory.StoreClient);
		}

		/// <summary>
		/// The gacha item whose results are shown is passed through, and the gacha client comes
		/// from the client factory.
		/// </summary>
		public TUI.Store.GachaResultsViewController CreateGachaResultsViewController(SceneWireframe wireframe, GachaItem gachaItem)
		{
			return new TUI.Store.GachaResultsViewController(this.bundleViewPrefabs.LoadAsset("GachaResultsView") as UnityEngine.GameObject, wireframe, this.vFactory,
				this.cacheCollection.PlayerCache, this.cacheCollection.GachaCache, this.cacheCollection.TutorialCache, this.clientFactory.GachaClient, gachaItem, this.configCollection.AssetsConfig);
		}

		/// <summary>
		/// The constructor takes cupId before maxKarts, the reverse of this method's parameter
		/// order. The selection callback receives the chosen kart id list.
		/// </summary>
		public TUI.GameModes.PartySelectionViewController CreatePartySelectionViewController(SceneWireframe wireframe, System.Collections.Generic.List<string> kartIds, System.Action<System.Collections.Generic.List<string>> onFinishSelection, int maxKarts, string cupId)
		{
			return new TUI.GameModes.PartySelectionViewController(this.bundleViewPrefabs.LoadAsset("PartySelectionView") as UnityEngine.GameObject, wireframe, this.vFactory, this.configCollection.AssetsConfig, this.configCollection.UpgradeConfig, this.configCollection.GameModesConfig,
				this.cacheCollection.KartCache, kartIds, onFinishSelection, cupId, maxKarts);
		}

		/// <summary>
		/// The previous and new levels are passed through, with the player config giving the level
		/// data.
		/// </summary>
		public TUI.Common.LevelUpPopupViewController CreateLevelUpPopupViewController(int previousLevel, int newLevel)
		{
			return new TUI.Common.LevelUpPopupViewController(this.bundleViewPrefabs.LoadAsset("LevelUpPopupView") as UnityEngine.GameObject, this.vFactory, this.configCollection.PlayerConfig, previousLevel, newLevel);
		}

		/// <summary>
		/// Receives the sync client and the generic popup creator.
		/// </summary>
		public TUI.Settings.SettingsPopupViewController CreateSettingsPopupViewController(SceneWireframe wireframe)
		{
			return new TUI.Settings.SettingsPopupViewController(this.bundleViewPrefabs.LoadAsset("SettingsPopupView") as UnityEngine.GameObject, wireframe,
				this.clientFactory.SyncClient, this.CreateGenericPopupVc);
		}

		/// <summary>
		/// Receives only the kart cache beyond the prefab and wireframe.
		/// </summary>
		public TUI.GameModes.ChallengingRacePopupViewController CreateChallengingRacePopupViewController(SceneWireframe wireframe)
		{
			return new TUI.GameModes.ChallengingRacePopupViewController(this.bundleViewPrefabs.LoadAsset("ChallengingRacePopupView") as UnityEngine.GameObject, wireframe,
				this.cacheCollection.KartCache);
		}

		/// <summary>
		/// The needed amount and the currency type are applied through SetupWithNeededCurrency
		/// after construction. The currency type defaults to "hard".
		/// </summary>
		public TUI.Store.BuyIapPopupViewController CreateBuyIapPopupViewController(SceneWireframe wireframe, int neededCurrency, string currencyType = "hard")
		{
			var viewController = new TUI.Store.BuyIapPopupViewController(this.bundleViewPrefabs.LoadAsset("BuyIapPopupView") as UnityEngine.GameObject, wireframe, this.cacheCollection.IapCache,
				this.cacheCollection.PlayerCache, this.cacheCollection.InventoryCache, this.configCollection.AssetsConfig);
			// This call must follow construction so the popup knows how much currency is missing
			// before it is presented.
			viewController.SetupWithNeededCurrency(neededCurrency, currencyType);
			return viewController;
		}

		/// <summary>
		/// Receives the store client alongside the IAP and inventory caches so the offer can be
		/// bought from the popup.
		/// </summary>
		public TUI.Store.OfferPopupViewController CreateOfferPopupViewController(SceneWireframe wireframe)
		{
			return new TUI.Store.OfferPopupViewController(this.bundleViewPrefabs.LoadAsset("OfferPopupView") as UnityEngine.GameObject, wireframe, this,
				this.configCollection.AssetsConfig, this.cacheCollection.PlayerCache, this.cacheCollection.IapCache, this.cacheCollection.InventoryCache, this.clientFactory.StoreClient);
		}

		/// <summary>
		/// Loads the "OfferGacha" prefab and always passes the soft-currency gacha id from
		/// GachaConfig. Only the colour varies between calls.
		/// </summary>
		public TUI.Offer.Source.SoftOfferViewController CreateSoftOfferPopupViewController(SceneWireframe wireframe, UnityEngine.Color color)
		{
			return new TUI.Offer.Source.SoftOfferViewController(this.bundleViewPrefabs.LoadAsset("OfferGacha") as UnityEngine.GameObject, wireframe, this, this.cacheCollection.PlayerCache,
				this.cacheCollection.GachaCache, this.configCollection.AssetsConfig, GachaConfig.SoftCurrencyGachaId, color);
		}


		/// <summary>
		/// The target, callback and shape go into Setup after construction. The shape falls back to
		/// Default when the caller omits it.
		/// </summary>
		public TUI.Tutorial.RelayOverlayViewController CreateRelayOverlay(UnityEngine.RectTransform relayTarget, System.Action relayCallback, TUI.Tutorial.RelayOverlayPanel.Shape shape = TUI.Tutorial.RelayOverlayPanel.Shape.Default)
		{
			var viewController = new TUI.Tutorial.RelayOverlayViewController(this.bundleViewPrefabs.LoadAsset("RelayOverlayPanel") as UnityEngine.GameObject);
			viewController.Setup(relayTarget, relayCallback, shape);
			return viewController;
		}

		/// <summary>
		/// Builds a relay overlay first, then a tutorial hand parented to the overlay's canvas and
		/// pointing at the same target. The overlay is returned and the hand is not, so the caller
		/// keeps no direct reference to the hand.
		/// </summary>
		public TUI.Tutorial.RelayOverlayViewController CreateTutorialOverlay(UnityEngine.RectTransform relayTarget, System.Action relayCallback = null, TUI.Tutorial.RelayOverlayPanel.Shape shape = TUI.Tutorial.RelayOverlayPanel.Shape.Default, string tutorialText = "")
		{
			var overlay = this.CreateRelayOverlay(relayTarget, relayCallback, shape);
			var hand = this.vFactory.CreateTutorialHand(overlay.Canvas.transform, relayTarget);
			// The text given by the caller is applied to the hand as it stands.
			hand.SetTutorialText(tutorialText);
			return overlay;
		}

		/// <summary>
		/// Each call returns a new RaceFactory. It also makes a new GameplayPlayerProfileFactory
		/// wrapping a new KartFactory, and passes the initial and remote scene bundles from the
		/// asset bundle library.
		/// </summary>
		public RaceFactory CreateRaceFactory()
		{
			return new RaceFactory(this, this.gameplayAssetsFactory,
				new GameplayPlayerProfileFactory(this.configCollection.AssetsConfig, this.configCollection.UpgradeConfig, new KartFactory(this.configCollection.AssetsConfig, this.configCollection.UpgradeConfig, this.configCollection.KartConfig)),
				this.clientFactory, this.configCollection.AssetsConfig, this.configCollection.UpgradeConfig, this.configCollection.GameModesConfig, this.cacheCollection.PlayerCache,
				this.cacheCollection.KartCache, this.cacheCollection.CupCache, this.assetBundleLibrary.BundleInitialScenes, this.assetBundleLibrary.BundlesRemoteScenes);
		}

		/// <summary>
		/// The only creator here that does not load a prefab from bundleViewPrefabs. It is also the
		/// method group handed to several controllers.
		/// </summary>
		public TUI.GenericPopup.GenericPopupViewController CreateGenericPopupVc()
		{
			return this.basicFactory.CreateGenericPopupViewController();
		}

		/// <summary>
		/// Asks whether to leave the current single-player cup. onCompletion may be null.
		/// </summary>
		public TUI.GenericPopup.GenericPopupViewController CreateAlreadyInCupPopup(System.Action onCompletion)
		{
			var vc = this.CreateGenericPopupVc();
			// The cup id is itself used as a localization key, and the localized name is inserted
			// into the message format string.
			vc.Setup(Utils.Localization.Get("already_in_cup_title"), string.Format(Utils.Localization.Get("already_in_cup_message"),
				Utils.Localization.Get(this.cacheCollection.CupCache.SinglePlayerCup.CupId)));
			// "No" only closes the popup. "Yes" exits the cup, runs onCompletion if one was given,
			// and then closes the popup.
			vc.SetupTwoButtons(Utils.Localization.Get("no"), vc.Close,
				Utils.Localization.Get("yes"), delegate
				{
					// The cup id is read again from the cache at click time, not when the popup
					// was built. Both ExitCup callbacks are null, so this code does not handle the
					// result.
					this.clientFactory.CupClient.ExitCup(this.cacheCollection.CupCache.SinglePlayerCup.CupId, null, null);
					onCompletion?.Invoke();
					vc.Close();
				});

			return vc;
		}

		public void OpenEnergyPopup(SceneWireframe wireframe)
		{
			// When energy is already full, no popup is shown and the method does nothing.
			if (this.cacheCollection.PlayerCache.IsEnergyAtMax)
			{
				return;
			}

			// The refill popup is presented over whatever controller the wireframe currently
			// shows.
			this.CreateEnergyRefillPopupViewController(wireframe).PresentOver(wireframe.CurrentViewController);
		}

		/// <summary>
		/// If the player owns any endurance or team endurance item, those items are offered for
		/// use. Otherwise a buy popup for those two types is shown.
		/// </summary>
		public void OpenEndurancePopup(SceneWireframe wireframe, string currentKartId, string currentCupId)
		{
			if (this.cacheCollection.InventoryCache.HasConsumableItemOfType("endurance") ||
				this.cacheCollection.InventoryCache.HasConsumableItemOfType("teamEndurance"))
			{
				var items = new System.Collections.Generic.List<ConsumableItem>();
				var types = new System.Collections.Generic.List<string>
				{
					"endurance",
					"teamEndurance"
				};
				// Goes through every consumable entry. The pattern match skips values that are not
				// ConsumableItem and types outside the two in the list.
				foreach (var ci in this.cacheCollection.InventoryCache.ConsumableItems)
				{
					if (ci.Value is ConsumableItem consumable && types.Contains(consumable.Type))
					{
						items.Add(consumable);
					}
				}

				var popup = this.CreateConsumeItemPopupViewController(items);
				// The kart and cup are set before presenting, so the chosen item applies to this
				// kart in this cup.
				popup.SetupForCupItem(currentKartId, currentCupId);
				popup.PresentOver(wireframe.CurrentViewController);
			}
			else
			{
				var popup = this.CreateBuyItemPopupViewController(wireframe);
				// The buy popup is limited to the same two types that were checked above.
				popup.SetupConsumable(Utils.Localization.Get("get_endurance_item"), new string[] { "endurance", "teamEndurance" });
				popup.SetupForCupItem(currentKartId, currentCupId);
				popup.PresentOver(wireframe.CurrentViewController);
			}
		}

		/// <summary>
		/// Same flow as OpenEndurancePopup, but for the rebuild and team rebuild types and the
		/// rebuild title key.
		/// </summary>
		public void OpenRebuildPopup(SceneWireframe wireframe, string currentKartId, string currentCupId)
		{
			if (this.cacheCollection.InventoryCache.HasConsumableItemOfType("rebuild") ||
				this.cacheCollection.InventoryCache.HasConsumableItemOfType("teamRebuild"))
			{
				var items = new System.Collections.Generic.List<ConsumableItem>();
				var types = new System.Collections.Generic.List<string>
				{
					"rebuild",
					"teamRebuild"
				};
				// Keeps only ConsumableItem values whose type is rebuild or team rebuild.
				foreach (var ci in this.cacheCollection.InventoryCache.ConsumableItems)
				{
					if (ci.Value is ConsumableItem consumable && types.Contains(consumable.Type))
					{
						items.Add(consumable);
					}
				}

				var popup = this.CreateConsumeItemPopupViewController(items);
				popup.SetupForCupItem(currentKartId, currentCupId);
				popup.PresentOver(wireframe.CurrentViewController);
			}
			else
			{
				var popup = this.CreateBuyItemPopupViewController(wireframe);
				// The type list here must match the types checked above, or the player could be
				// offered items that do not fit this case.
				popup.SetupConsumable(Utils.Localization.Get("get_rebuild_item"), new string[] { "rebuild", "teamRebuild" });
				popup.SetupForCupItem(currentKartId, currentCupId);
				popup.PresentOver(wireframe.CurrentViewController);
			}
		}

		/// <summary>
		/// The reward map is passed through to the popup unchanged.
		/// </summary>
		public TUI.Gameplay.VictoryPopupViewController CreateVictoryPopupViewController(SceneWireframe wireframe, RewardMap rewardMap)
		{
			return new TUI.Gameplay.VictoryPopupViewController(this.bundleViewPrefabs.LoadAsset("VictoryPopupView") as UnityEngine.GameObject, wireframe, this.vFactory, rewardMap);
		}

		/// <summary>
		/// Takes no wireframe. The cup and the player's finishing position are passed through.
		/// </summary>
		public TUI.Gameplay.FinishedCupPopupViewController CreateFinishedCupPopupViewController(CurrentCupWrapper cup, int playerPosition)
		{
			return new TUI.Gameplay.FinishedCupPopupViewController(this.bundleViewPrefabs.LoadAsset("FinishedCupPopupView") as UnityEngine.GameObject, cup, playerPosition);
		}

		/// <summary>
		/// Used by OpenEnergyPopup. It receives the player client so the popup can request the
		/// refill, and the player config for its data.
		/// </summary>
		public TUI.Common.EnergyRefillPopupViewController CreateEnergyRefillPopupViewController(SceneWireframe wireframe)
		{
			return new TUI.Common.EnergyRefillPopupViewController(this.bundleViewPrefabs.LoadAsset("EnergyRefillPopup") as UnityEngine.GameObject,
				wireframe, this, this.cacheCollection.PlayerCache, this.configCollection.PlayerConfig, this.clientFactory.PlayerClient);
		}
	}
}
