/*
 * Drives the consumable purchase popup: it reads the item from the inventory cache, keeps the
 * chosen quantity clamped, and on buy does one of three things. It sends the player to the
 * currency IAP popup, shows a storage message, or issues the purchase through the inventory
 * client. The callback set by SetBuyCallback fires as soon as the request is sent, before the
 * server answers; success closes the popup, and failure puts back the cached currency and item
 * count.
 */
using System;
using BRIBEVEL.Kart.Client.Metagame;
using BRIBEVEL.Kart.Client.UI.Framework;
using UnityEngine;

namespace BRIBEVEL.Kart.Client.UI.Store
{
	public class BuyConsumableItemPopupViewController : CloseableViewController<BuyConsumableItemPopupView>
	{
		private readonly AssetsConfig assetsConfig;
		private readonly PlayerCache playerCache;
		private readonly InventoryCache inventoryCache;
		private readonly ClientFactory clientFactory;
		private readonly ViewControllerFactory vcFactory;
		private readonly string saleItemId;
		private readonly SceneWireframe wireframe;

		private ConsumableItem consumableItem;
		private event Action<string> OnBuy;

		/// <summary>
		/// Starts at one; SetAmountToSell keeps it between 1 and Capacity minus Amount.
		/// </summary>
		private int amountToBuy = 1;

		public BuyConsumableItemPopupViewController(	GameObject viewPrefab, SceneWireframe wireframe, 
														AssetsConfig assetsConfig, PlayerCache playerCache, 
														InventoryCache inventoryCache, ClientFactory clientFactory, 
														ViewControllerFactory vcFactory, string saleItemId) : base(viewPrefab)
		{
			this.assetsConfig = assetsConfig;
			this.playerCache = playerCache;
			this.inventoryCache = inventoryCache;
			this.clientFactory = clientFactory;
			this.vcFactory = vcFactory;
			this.saleItemId = saleItemId;
			this.wireframe = wireframe;
			SetupView();
		}

		private void SetupView()
		{
			consumableItem = inventoryCache.GetConsumableItem(saleItemId);
			View.Setup(Close, OnBuyCallback, OnAmountIncrease, OnAmountDecrease,
				consumableItem.Sprite, Utils.Localization.Get(assetsConfig.MetagameItems.GetTitleKeyForItem(consumableItem.Id)), 
				inventoryCache.GetItemAmount(consumableItem.Id), consumableItem.Capacity);
			SetAmountToSell(amountToBuy);
		}

		public override void OnPresent()
		{
		}

		public override void OnDismiss()
		{
		}
		
		public void SetBuyCallback(Action<string> onBuyAction)
		{
			OnBuy = onBuyAction;
		}

		public void OnBuyCallback()
		{
			if (!ValidateCurrencies())
			{
				// Opens the IAP popup with the shortfall in hard currency: a cost of 20, an amount
				// of 3 and 50 held give 60 - 50 = 10.
				var buyIapPopup = vcFactory.CreateBuyIapPopupViewController(wireframe, consumableItem.Cost * amountToBuy - playerCache.Hard, "hard");
				buyIapPopup.PresentOver(wireframe.CurrentViewController);
				return;
			}

			if (!ValidateStorage())
			{
				wireframe.GarageController.ShowFeedbackMessage("Storage full for this item.");
				return;
			}
			
			clientFactory.InventoryClient.BuyConsumableItem(consumableItem, amountToBuy, OnBuySuccess, OnBuyFailure);
			// Listeners are notified right after the request is sent, not on success, so they run
			// before the outcome is known.
			OnBuy?.Invoke(consumableItem.Id);
			wireframe.PresentRequesting();
		}

		private void OnBuySuccess()
		{
			wireframe.DismissRequesting();
			Close();
		}
			
		private void OnBuyFailure(string code)
		{
			// Adds cost times amount back to the cached hard currency and subtracts the bought
			// amount from the cached inventory, then reports the failure; the popup stays open.
			playerCache.AddHard(consumableItem.Cost * amountToBuy);
			inventoryCache.AddItem(consumableItem.Id, -amountToBuy);
			wireframe.GarageController.ShowFeedbackMessage("Could not complete purchase of consumable item.");
			wireframe.DismissRequesting();
		}

		private void OnAmountIncrease()
		{
			SetAmountToSell(amountToBuy + 1);
		}
			
		private void OnAmountDecrease()
		{
			SetAmountToSell(amountToBuy - 1);
		}

		private void SetAmountToSell(int amount)
		{
			// Clamps to the room left, Capacity minus Amount, with a floor of one: with capacity
			// 10 and 7 held the cap is 3, so a request of 5 becomes 3 and a request of 0 becomes
			// 1.
			amountToBuy = Math.Max(1, Math.Min(consumableItem.Capacity - consumableItem.Amount, amount));
			View.SetBuyValues(amountToBuy);
			View.SetBuyCost(amountToBuy * consumableItem.Cost);
		}
		
		private bool ValidateCurrencies()
		{
			if (!consumableItem.AvailableInStore)
			{
				return false;
			}
			if (consumableItem.Cost * amountToBuy > playerCache.Hard)
			{
				return false;
			}
			return true;
		}

		private bool ValidateStorage()
		{
			return inventoryCache.CanAdd(consumableItem.Id);
		}
	}
}
