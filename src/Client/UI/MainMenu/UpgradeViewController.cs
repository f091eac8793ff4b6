/*
 * Runs the kart upgrade screen. On present it wires the view's events, subscribes to the kart,
 * inventory and store caches and redraws from each, puts the current kart in the garage and,
 * during the tutorial, overlays a prompt on the level-up button. Two CellCollectionControllers,
 * told apart by tag, fill the level grid with owned level items and the rank grid with the items a
 * rank-up needs, and report back through ICellCollectionDelegate. currentTab, currentPreviewKart
 * and useSmartSelection are shared by the tab, cache and selection callbacks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BRIBEVEL.Kart.Client.Metagame;
using BRIBEVEL.Kart.Client.UI.Common;
using BRIBEVEL.Kart.Client.UI.Framework;
using UnityEngine;
using BRIBEVEL.Kart.Client.UI.Store;
using BRIBEVEL.Kart.Client.UI.Tutorial;
using BRIBEVEL.Kart.Utils;
using BRIBEVEL.Kart.Utils.Analytics;
using Protos;

namespace BRIBEVEL.Kart.Client.UI.MainMenu
{
	public class UpgradeViewController : RootViewController<UpgradeView>, ICellCollectionDelegate
	{
		/// <summary>
		/// Each CellCollectionController receives one of these tags, and delegate calls hand the
		/// tag back so the level grid can be told from the rank grid.
		/// </summary>
		private const int levelTag = 1;
		private const int rankTag = 2;
		private int currentTab;

		private readonly MetagameItemConfig itemConfig;
		private readonly UpgradeConfig upgradeConfig;
		private readonly AssetsConfig assetsConfig;
		private readonly ClientFactory clientFactory;
		private readonly PlayerCache playerCache;
		private readonly KartCache kartCache;
		private readonly InventoryCache inventoryCache;
		private readonly TutorialCache tutorialCache;
		private readonly StoreCache storeCache;
		private readonly ViewFactory vFactory;
		private readonly ViewControllerFactory vcFactory;
		private readonly Func<GenericPopup.GenericPopupViewController> createGenericPopup;

		private readonly CellCollectionController levelCellsController;
		private readonly CellCollectionController rankCellsController;

		private string currentKartId;
		private bool useSmartSelection;
		/// <summary>
		/// The kart as it would be after the pending level upgrade; SetupKartAttributesPolygon
		/// draws it over the current attributes only when it is set and better than the current
		/// kart.
		/// </summary>
		private Metagame.Kart currentPreviewKart;

		public UpgradeViewController(
			GameObject viewPrefab,
			SceneWireframe wireframe,
			PlayerCache playerCache,
			ViewFactory vFactory,
			ViewControllerFactory vcFactory,
			ClientFactory clientFactory,
			MetagameItemConfig itemConfig,
			UpgradeConfig upgradeConfig,
			AssetsConfig assetsConfig,
			KartCache kartCache,
			InventoryCache inventoryCache,
			TutorialCache tutorialCache,
			StoreCache storeCache,
			string kartId,
			Func<GenericPopup.GenericPopupViewController> createGenericPopup
		) : base(viewPrefab, wireframe, null)
		{
			this.itemConfig = itemConfig;
			this.upgradeConfig = upgradeConfig;
			this.assetsConfig = assetsConfig;
			this.vFactory = vFactory;
			this.vcFactory = vcFactory;
			this.clientFactory = clientFactory;
			this.playerCache = playerCache;
			this.kartCache = kartCache;
			this.inventoryCache = inventoryCache;
			this.tutorialCache = tutorialCache;
			this.storeCache = storeCache;
			this.createGenericPopup = createGenericPopup;

			levelCellsController = new CellCollectionController(levelTag, this, View.KartLevelUpgradeView.CellCollection);
			rankCellsController = new CellCollectionController(rankTag, this, View.KartRankUpgradeView.CellCollection);

			currentKartId = kartId;
			useSmartSelection = false;
			currentTab = levelTag;
		}

		#region Setup

		private void SetupView()
		{
			SetCurrentKartId(currentKartId);
			View.Setup(currentKartId);
			// Handlers are added on every present, each removed first, so presenting the same
			// controller twice still raises each callback once.
			View.KartUpgradeLevelAction -= KartUpgradeLevelCallback;
			View.KartUpgradeLevelAction += KartUpgradeLevelCallback;
			View.KartUpgradeRankAction -= KartUpgradeRankCallback;
			View.KartUpgradeRankAction += KartUpgradeRankCallback;
			View.LevelTabSelected -= LevelTabCallback;
			View.LevelTabSelected += LevelTabCallback;
			View.RankTabSelected -= RankTabCallback;
			View.RankTabSelected += RankTabCallback;
			View.KartLevelUpgradeView.RaceButtonAction -= RaceButtonCallback;
			View.KartLevelUpgradeView.RaceButtonAction += RaceButtonCallback;
			View.KartLevelUpgradeView.AutoSelectAction -= OnSmartSelect;
			View.KartLevelUpgradeView.AutoSelectAction += OnSmartSelect;

			//Setup cost texts default text.
			View.KartLevelUpgradeView.SetLevelUpgradeCost(0);
			View.KartRankUpgradeView.SetRankUpgradeCost(0);
		}

		#endregion Setup

		public override void OnPresent()
		{
			SetupView();

			// Each cache handler is called once right after subscribing, so the screen shows
			// current data without waiting for the next change; OnDismiss removes the same three
			// handlers.
			kartCache.CacheUpdated += KartCacheUpdated;
			KartCacheUpdated();

			inventoryCache.CacheUpdated += InventoryCacheUpdated;
			InventoryCacheUpdated();

			storeCache.CacheUpdated += StoreCacheUpdated;
			StoreCacheUpdated();

			View.KartLevelUpgradeView.ToggleAutoSelect.isOn = true;

			// The overlay's callback closes the overlay and runs the same path as the level-up
			// button, so the tutorial step is completed through KartUpgradeLevelCallback.
			if (IsTutorial())
			{
				BRIBEVEL.Kart.Utils.Analytics.AnalyticsUtils.TutorialProgressEvent("LevelUpgrade");
				var relayOverlay = vcFactory.CreateTutorialOverlay(
					View.KartLevelUpgradeView.LevelUpButton,
					null,
					RelayOverlayPanel.Shape.Rectangle,
					"Click here to Level up your Kart!");
				relayOverlay.SetCallback(() =>
				{
					relayOverlay.Close();
					KartUpgradeLevelCallback();
				});
				relayOverlay.PresentOver(Wireframe.CurrentViewController);
			}

			SetKartInGarage();
			// Camera rotation stays off while this screen is shown and is turned back on in
			// OnDismiss.
			Wireframe.GarageController.SetCameraRotationEnabled(false);

			// Redraws the attributes polygon once more after a delay, in addition to the immediate
			// redraws made by the cache handlers.
			AsyncUtils.DelayAction(SetupKartAttributesPolygon, 0x0040);
		}

		private void SetKartInGarage()
		{
			Wireframe.GarageController.SetKart(currentKartId);
		}

		public override void OnDismiss()
		{
			kartCache.CacheUpdated -= KartCacheUpdated;
			inventoryCache.CacheUpdated -= InventoryCacheUpdated;
			storeCache.CacheUpdated -= StoreCacheUpdated;
			Wireframe.GarageController.SetCameraRotationEnabled(true);
		}

		public override void OnApplicationFocus(bool focus) {}

		public override void OnApplicationPause(bool pause) {}

		#region Cell collection

		/// <summary>
		/// Level cells are created by index; each time a cell is bound to an item through
		/// UpdatedByIndex it is redrawn with that item's sprite and color, with its bit value as
		/// the label.
		/// </summary>
		private CellView CreateLevelCellView(int index)
		{
			var cellView = vFactory.CreateMetagameItemCellView(View.KartLevelUpgradeView.GridContent);
			cellView.SetupInput(index, levelCellsController.OnCellClick);

			cellView.UpdatedByIndex += (cell) =>
			{
				cellView.SetupWithValue(assetsConfig.MetagameItems.GetItemSprite(cell.ItemId), -1, assetsConfig.MetagameItems.GetViewColor(cell.ItemId));
				cellView.SetValue($"{inventoryCache.GetLevelItem(cell.ItemId).BitValue}");
			};
			return cellView;
		}

		private CellView CreateRankCellView(CellContext ctx)
		{
			var currentKart = kartCache.GetKart(currentKartId);
			var rankItem = inventoryCache.GetRankItem(ctx.ItemId);
			var cardView = vFactory.CreateRankUpgradeCellView(View.KartRankUpgradeView.GridContent, rankItem, currentKart.Clone());
			CellView.EnableTooltip(cardView, ctx, rankCellsController, Wireframe);

			return cardView;
		}

		/// <summary>
		/// Only level cells are selectable. With nothing selected, a cell is allowed unless the
		/// kart is already at max level; otherwise, if the selected items give 30 bits in total,
		/// the kart is previewed with 30 bits added and one more cell is allowed only if that
		/// preview is not at max level.
		/// </summary>
		bool ICellCollectionDelegate.CanSelectCell(int tag)
		{
			if (tag != levelTag)
				return false;

			var kart = kartCache.GetKart(currentKartId);
			if (kart == null)
				return false;

			var selectedCells = levelCellsController.SelectedCells;
			var result = false;
			if (selectedCells.Length < 1)
			{
				result = !kart.ReachedMaxLevel;
			}
			else
			{
				var amount = selectedCells.Sum(c => itemConfig.LevelBit(c.ItemId));
				result = !kartCache.PreviewKart(kart, amount).ReachedMaxLevel;
			}

			return result;
		}

		/// <summary>
		/// For the level tag, both the shown cost and the preview kart come from the rank config's
		/// LevelBits at the kart's current level; for any other tag only the rank-up soft cost is
		/// shown.
		/// </summary>
		public void OnCellsUpdated(int tag)
		{
			if (tag == levelTag)
			{
				var kart = kartCache.GetKart(currentKartId);
				if (kart == null)
					return;

				var cost = upgradeConfig.Rank(kart.Quality).LevelBits(kart.Level);
				View.KartLevelUpgradeView.SetLevelUpgradeCost(cost);
				currentPreviewKart = kartCache.PreviewKart(kart, upgradeConfig.Rank(kart.Quality).LevelBits(kart.Level));

				View.KartInfoView.SetKartPreview(currentPreviewKart, kart);
				SetupKartAttributesPolygon();
			}
			else
			{
				var kart = kartCache.GetKart(currentKartId);
				var cost = upgradeConfig.Rank(kart.Quality).UpgradeSoftCost();
				View.KartRankUpgradeView.SetRankUpgradeCost(cost);
			}
		}

		#endregion Cell collection

		#region Buttons

		/// <summary>
		/// Goes back to the main menu first. If any kart has Rank above 1, or is at max level
		/// without max rank, it opens game modes; otherwise it builds a hidden game modes
		/// controller only to jump straight into story mode, then destroys its view.
		/// </summary>
		private void RaceButtonCallback()
		{
			Wireframe.Context.PopUntilMainMenu();
			var anyKartIsUpgradeable = kartCache.Karts.Any(k => k.Rank > 1);
			var anyKartIsRankable = kartCache.Karts.Any(k => k.ReachedMaxLevel && !k.ReachedMaxRank);
			if (anyKartIsUpgradeable || anyKartIsRankable)
			{
				Wireframe.PresentGameModes(null);
			}
			else
			{
				var gameModes = vcFactory.CreateGameModesViewController(Wireframe);
				gameModes.View.gameObject.SetActive(false);
				gameModes.Setup();
				gameModes.GoToStoryMode();
				gameModes.DestroyView();
			}
		}

		#endregion Buttons

		#region Cache callbacks

		/// <summary>
		/// Marks the level view maxed out when the quality level reaches the kart's max level,
		/// clears level selections and, on the level tab, turns smart selection back on before
		/// redrawing the polygon.
		/// </summary>
		private void UpdateKartView()
		{
			var kart = kartCache.GetKart(currentKartId);
			View.KartInfoView.SetKart(kart);
			View.KartLevelUpgradeView.SetMaxedOut(kart.Quality.Level >= kart.MaxLevel);

			// Upgrade level
			levelCellsController.DeselectAll();
			ToggleSmartSelection();
			SetupKartAttributesPolygon();
		}

		private void KartCacheUpdated()
		{
			UpdateKartView();
		}

		/// <summary>
		/// A kart at max rank gets an empty rank grid, while the rank button still depends on
		/// whether the inventory holds the items the rank config lists.
		/// </summary>
		private void UpdateRankCells()
		{
			var kart = kartCache.GetKart(currentKartId);
			var rankConfig = upgradeConfig.Rank(kart.Quality);

			var rankItems = new List<Cell>();
			if (!kart.ReachedMaxRank)
			{
				foreach (var pair in rankConfig.NeededUpgradeItems())
				{
					rankItems.Add(new Cell{ItemId = pair.Key});
				}
			}
			rankCellsController.Reset(rankItems.ToArray(), CreateRankCellView, CellTransition.Scale);

			View.KartRankUpgradeView.SetButtonEnabled(inventoryCache.HasItems(rankConfig.NeededUpgradeItems()));
		}

		private void InventoryCacheUpdated()
		{
			// Adds one cell per unit of each level item, so an item with Amount 3 yields three
			// cells with the same id.
			List<Cell> GetLevelCells()
			{
				var items = new List<Cell>();
				foreach (var invLevelItemPair in inventoryCache.LevelItems)
				{
					var item = invLevelItemPair.Value;
					for (int i = 0; i < item.Amount; i++)
					{
						items.Add(new Cell{ItemId = item.Id});
					}
				}
				return items;
			}

			var cells = GetLevelCells();

			// Regardless of how many items you already have in your inventory, the player can have up to the levelCapacity for his/her level.
			var totalCapacity = Math.Max(itemConfig.GetLevelItemsCapacity(playerCache.Level), cells.Count);
			// With a capacity of 20 and 25 owned items the grid gets 25 slots; with 8 owned items
			// it gets 20 slots for the 8 cells.
			levelCellsController.SetupDynamic(totalCapacity, cells.ToArray(), CreateLevelCellView);

			View.KartLevelUpgradeView.SetEmptyItemsTextVisible(cells.Count < 1);

			UpdateRankCells();
		}

		/// <summary>
		/// Each store cache update presents the pending present offer, if there is one, over
		/// whichever view controller is current.
		/// </summary>
		private void StoreCacheUpdated()
		{
			var pendingPresentOffer = storeCache.GetPendingPresentOffer();
			if (pendingPresentOffer == null)
				return;

			var offerPopup = vcFactory.CreateOfferPopupViewController(Wireframe);
			offerPopup.Setup(pendingPresentOffer);
			offerPopup.PresentOver(Wireframe.CurrentViewController);
		}

		#endregion Cache callbacks

		#region Callbacks

		/// <summary>
		/// Stops at max level with a message. If the cost exceeds the player's soft currency, it
		/// opens a purchase popup for the shortfall (cost 500 with 320 soft asks for 180) and
		/// stops. Otherwise it sends the upgrade with the cost passed twice.
		/// </summary>
		private void KartUpgradeLevelCallback()
		{
			var kart = kartCache.GetKart(currentKartId);
			var prevLevel = kart.Level;
			if (kart.ReachedMaxLevel)
			{
				Wireframe.GarageController.ShowFeedbackMessage(Localization.Get("level_already_max"));
				return;
			}

			var upgradeCost = upgradeConfig.Rank(kart.Quality).LevelBits(prevLevel);
			if (upgradeCost > playerCache.Soft)
			{
				var shortAmount = upgradeCost - playerCache.Soft;
				var buyIapPopup = vcFactory.CreateBuyIapPopupViewController(Wireframe, shortAmount, "soft");
				buyIapPopup.PresentOver(this);
				Wireframe.GarageController.ShowFeedbackMessage(Localization.Get("not_enough_soft_race"));
				return;
			}

			clientFactory.KartClient.UpgradeKartLevel(kart, upgradeCost, upgradeCost);

			// kart.Level is read again after the upgrade call and compared with the level read
			// before it: a higher level plays the level-up effect, and anything else plays the XP
			// effect.
			if (prevLevel < kart.Level)
			{
				View.AfterLevelUp();
			}
			else
			{
				View.AfterXpUp();
			}

			levelCellsController.DeselectAll();
			UpdateKartView();
			// The callback passed with the Upgrade step shows a popup whose OK button closes it
			// and presents the main menu.
			tutorialCache.CompleteStep(Metagame.MetagameTutorialStep.Upgrade, false, () =>
			{
				var genericPopup = createGenericPopup();
				genericPopup.PresentOver(this);
				genericPopup.Setup("Kart Upgraded", "Now let's race!");
				genericPopup.SetupSingleButton("OK", () =>
				{
					genericPopup.Close();
					Wireframe.PresentMainMenu(null, null);
				});
			});
		}

		/// <summary>
		/// Checks run in order: already max rank, not yet max level, missing rank items, then too
		/// little soft currency. Each failure shows a feedback message and stops, and only the soft
		/// shortage also opens an offer popup.
		/// </summary>
		private void KartUpgradeRankCallback()
		{
			var kart = kartCache.GetKart(currentKartId);
			if (kart.ReachedMaxRank)
			{
				Wireframe.GarageController.ShowFeedbackMessage(Localization.Get("rank_already_max"));
				return;
			}

			if (!kart.ReachedMaxLevel)
			{
				Wireframe.GarageController.ShowFeedbackMessage(Localization.Get("need_level_up_kart"));
				return;
			}

			var rankConfig = upgradeConfig.Rank(kart.Quality);
			if (!inventoryCache.HasItems(rankConfig.NeededUpgradeItems()))
			{
				Wireframe.GarageController.ShowFeedbackMessage(Localization.Get("need_rank_up_items"));
				return;
			}

			if (rankConfig.UpgradeSoftCost() > playerCache.Soft)
			{
				var toEnoughSoft = new Color(1f, 0.78039217f, 0.34117648f);
				var offerPopup = vcFactory.CreateSoftOfferPopupViewController(Wireframe, toEnoughSoft);
				offerPopup.PresentOver(this);
				Wireframe.GarageController.ShowFeedbackMessage(Localization.Get("not_enough_soft_race"));
				return;
			}

			// Any open tooltip is dismissed before the rank-up request is sent.
			Wireframe.DismissTooltip();
			clientFactory.KartClient.UpgradeKartRank(kart);
			View.AfterRankUp();
		}

		#endregion Callbacks

		private void SetCurrentKartId(string kartId)
		{
			// A redraw happens only when the given id differs from the stored one.
			if (currentKartId == kartId)
				return;

			currentKartId = kartId;
			UpdateKartView();
		}

		private bool IsTutorial()
		{
			// Tutorial mode holds while the tutorial is unfinished and the Upgrade step has not
			// been completed.
			return !tutorialCache.IsTutorialDone() && !tutorialCache.HasCompletedStep(MetagameTutorialStep.Upgrade);
		}

		/// <summary>
		/// Turning smart selection on stores a preview of the kart with one level's worth of bits
		/// and refreshes the level cost and polygon through OnCellsUpdated; at max level the flag
		/// is set but no preview is made. Turning it off clears level selections and the preview.
		/// </summary>
		private void OnSmartSelect(bool enabled)
		{
			useSmartSelection = enabled;
			if (useSmartSelection)
			{
				var kart = kartCache.GetKart(currentKartId);
				if (kart.ReachedMaxLevel)
					return;

				currentPreviewKart = kartCache.PreviewKart(kart, upgradeConfig.Rank(kart.Quality).LevelBits(kart.Level));
				OnCellsUpdated(levelTag);
			}
			else
			{
				levelCellsController.DeselectAll();
				currentPreviewKart = null;
			}
		}

		/// <summary>
		/// Computes attribute percentages from the kart's physics at its current quality, and adds
		/// a second set from the preview kart only when a preview exists and its quality is better
		/// than the current one.
		/// </summary>
		private void SetupKartAttributesPolygon()
		{
			var kart = kartCache.GetKart(currentKartId);

			var physics = Metagame.KartPhysicsAttributes.Apply(upgradeConfig, assetsConfig.BaseConfig, kart.AssetData.PhysicsAttributes, kart.Quality);
			var levelValues = View.KartInfoView.EvaluateAttributePercentages(kart.Quality.Tier, physics, upgradeConfig, assetsConfig);
			AttributesData[] previewValues = null;
			if (currentPreviewKart != null
				&& Metagame.KartQuality.BetterThan(currentPreviewKart.Quality, kart.Quality))
			{
				var previewPhysics = Metagame.KartPhysicsAttributes.Apply(
					upgradeConfig,
					assetsConfig.BaseConfig,
					currentPreviewKart.AssetData.PhysicsAttributes,
					currentPreviewKart.Quality);
				previewValues = View.KartInfoView.EvaluateAttributePercentages(
					currentPreviewKart.Quality.Tier,
					previewPhysics,
					upgradeConfig,
					assetsConfig);
			}
			View.KartInfoView.SetupAttributes(kart.Quality.Tier, levelValues, previewValues);
		}

		private void ToggleSmartSelection()
		{
			// Smart selection is applied again only while the level tab is active.
			if (currentTab != levelTag)
				return;
			OnSmartSelect(true);
		}

		#region Mode Select Buttons

		void LevelTabCallback()
		{
			// A tap on the tab that is already active is ignored; switching to level applies smart
			// selection again and dismisses any tooltip.
			if (currentTab == levelTag)
			{
				return;
			}
			currentTab = levelTag;
			View.ChangeTabToLevel();
			ToggleSmartSelection();
			Wireframe.DismissTooltip();
		}

		void RankTabCallback()
		{
			if (currentTab == rankTag)
				return;

			currentTab = rankTag;
			View.ChangeTabToRank();
			// Leaving the level tab clears its selections, so a level preview does not carry over
			// to the rank tab.
			levelCellsController.DeselectAll();
		}

		#endregion Mode Select Buttons
	}
}
