/*
 * Shows three currency packs around the amount the player lacks and runs their purchase.
 * SetupWithNeededCurrency picks the offers and fills the view. While the popup is presented, the
 * controller is the IAP delegate: store updates rebuild the list, and a purchase event either
 * grants the pack's rewards to the caches and closes the popup, or shows an error popup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BRIBEVEL.Kart.Client.Metagame;
using BRIBEVEL.Kart.Client.UI.Framework;
using BRIBEVEL.Kart.Utils;
using BRIBEVEL.Kart.Utils.Analytics;
using UnityEngine;

namespace BRIBEVEL.Kart.Client.UI.Store
{
	public class BuyIapPopupViewController : CloseableViewController<BuyIapPopupView>, IIapDelegate
	{
		private readonly SceneWireframe wireframe;
		private readonly IapCache iapCache;
		private readonly InventoryCache inventoryCache;
		private readonly PlayerCache playerCache;
		private readonly AssetsConfig assetsConfig;
		private IapItem[] iapList;
		private int neededCurrency;
    
		public BuyIapPopupViewController(GameObject viewPrefab, SceneWireframe wireframe, IapCache iapCache, PlayerCache playerCache, InventoryCache inventoryCache, AssetsConfig assetsConfig) : base(viewPrefab)
		{
			this.wireframe = wireframe;
			this.iapCache = iapCache;
			this.inventoryCache = inventoryCache;
			this.playerCache = playerCache;
			this.assetsConfig = assetsConfig;
		}
		
		public void SetupWithNeededCurrency(int neededCurrency, string currencyType = "hard")
		{
			this.neededCurrency = neededCurrency;
			// Keeps IAPs whose Id contains the currency type, ordered by how much of that currency
			// they reward; at least one must match, since sortedIaps[i] is read below.
			List<IapItem> sortedIaps = iapCache.GetIaps().Values.Where((IapItem iap) => iap.Id.Contains(currencyType)).OrderBy((IapItem iap) => iap.Rewards.Currencies[currencyType]).ToList();
			int i;
			// Finds the first pack rewarding at least the needed amount, stopping at the last one:
			// with rewards 100, 500 and 1200, a need of 300 gives i = 1, and a need of 2000 stops
			// at i = 2.
			for (i = 0; i < sortedIaps.Count - 1 && sortedIaps[i].Rewards.Currencies[currencyType] < neededCurrency; i++)
			{
			}
			// Neighbours outside the list become null, so with i = 2 of three the slots are 500,
			// 1200 and null, and the view hides the empty slot.
			iapList = new[]{ ((i - 1 < 0) ? null : sortedIaps[i - 1]), sortedIaps[i], ((i + 1 >= sortedIaps.Count) ? null : sortedIaps[i + 1]) };
			Sprite[] iapSprites = new Sprite[3]
			{
				((iapList[0] != null) ? assetsConfig.MetagameItems.TryGetItemSprite(iapList[0].SpriteId, "00_shop_default") : null),
				((iapList[1] != null) ? assetsConfig.MetagameItems.TryGetItemSprite(iapList[1].SpriteId, "00_shop_default") : null),
				((iapList[2] != null) ? assetsConfig.MetagameItems.TryGetItemSprite(iapList[2].SpriteId, "00_shop_default") : null)
			};
			View.Setup(Localization.Get("needed_more_currency"), iapList, iapSprites, OnOfferClick, Close);
		}
		
		public override void OnPresent()
		{
			// Registering here and clearing in OnDismiss limits IAP events to the time the popup
			// is shown.
			IapUtils.SetIapDelegate(this);
			AnalyticsUtils.OpenIapPopup(neededCurrency);
        }
    
		public override void OnDismiss()
		{
			IapUtils.SetIapDelegate(null);
			AnalyticsUtils.CloseIapPopup(neededCurrency);
        }
    
		private void OnOfferClick(int index)
		{
			string itemId = iapList[index].Id;
			wireframe.PresentRequesting();
			Modules.Iap.Iap.Buy(itemId, "IapStoreViewController");
		}

		#region Iaps
		
		void IIapDelegate.SubscriptionUpdateEvent(Modules.Iap.SubscriptionEvent obj)
		{ }

		void IIapDelegate.ItemUpdateEvent(Modules.Iap.IapEvent obj)
		{
			SetupWithNeededCurrency(neededCurrency);
		}

		void IIapDelegate.InitializedEvent(Modules.Iap.IapEvent obj)
		{
			SetupWithNeededCurrency(neededCurrency);
		}

		void IIapDelegate.PurchaseEvent(Modules.Iap.Transaction obj)
		{
			wireframe.DismissRequesting();
			if (obj.Error == Modules.Iap.ErrorCode.PURCHASE_SUCCESS)
			{
				iapCache.GetIap(obj.ProductSku).Rewards?.GiveItemsTo(inventoryCache);
				iapCache.GetIap(obj.ProductSku).Rewards?.GiveCurrenciesTo(playerCache);
				Close();
			}
			else
			{
				Debug.Log(obj.Error);
				wireframe.PresentPopup(Localization.Get("error"), Localization.Get("iap_error"), Localization.Get("ok"));
			}
		}
		#endregion
	}
}
