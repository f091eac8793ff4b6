/*
 * Hosts the consumable store inside the buy-item popup and decides what happens after a consumable
 * is bought. SetupConsumable creates the embedded store once, under the view's StorePanel. Its buy
 * callback looks up the item and uses it right away according to its type, passing the kart and
 * cup ids set by SetupForCupItem and closing the popup when done.
 */
using System;
using BRIBEVEL.Kart.Client.UI.Framework;
using BRIBEVEL.Kart.Client.UI.Common;
using UnityEngine;
using BRIBEVEL.Kart.Client.Metagame;

namespace BRIBEVEL.Kart.Client.UI.Store
{
	public class BuyItemPopupViewController : CloseableViewController<BuyItemPopupView>
	{
		private readonly ViewControllerFactory vcFactory;

		private readonly SceneWireframe wireframe;
		
		private readonly InventoryCache inventoryCache;
		
		private CellCollectionController cellController;
		
		private GachaViewController gachaViewController;

		private ConsumableStoreViewController consumableViewController;

		private string currentKartId;
		private string currentCupId;
        
		#region API methods

		public event Action AfterPresent, AfterDismiss;

		#endregion

		#region Construction

		public BuyItemPopupViewController(GameObject viewPrefab, SceneWireframe wireframe, 
			ViewControllerFactory vcFactory, InventoryCache inventoryCache) : base(viewPrefab)
		{
			this.wireframe = wireframe;
			this.vcFactory = vcFactory;
			this.inventoryCache = inventoryCache;
		}
		
		#endregion

		#region Setups
		public void SetupConsumable(string title, string[] itemTypes)
		{
			InstantiateConsumables(itemTypes);
			View.Setup(title, Close);
		}

		/// <summary>
		/// The kart and cup ids are read when a purchase happens, so this only needs to run before
		/// the player buys.
		/// </summary>
		public void SetupForCupItem(string currentKartId, string currentCupId)
		{
			this.currentCupId = currentCupId;
			this.currentKartId = currentKartId;
		}
		
		private void InstantiateConsumables(string[] itemTypes)
		{
			// A second setup call reuses the existing store instead of building another one.
			if (consumableViewController != null)
			{
				return;
			}

			consumableViewController = vcFactory.CreateConsumableStoreViewController(wireframe, View.StorePanel, itemTypes);
			consumableViewController.SetBuyCallback(consumableId => {
				ConsumableItem consumableItem = inventoryCache.GetConsumableItem(consumableId);
				// Type strings not listed here leave the bought item unused and the popup open.
				switch (consumableItem.Type)
				{
					case "energyRefill":
						inventoryCache.ConsumeEnergyItem(consumableItem, Close);
						break;
					case "endurance":
						inventoryCache.ConsumeEnduranceItem(consumableItem, currentKartId, currentCupId, Close);
						break;
					case "teamEndurance":
						inventoryCache.ConsumeTeamEnduranceItem(consumableItem, currentCupId, Close);
						break;
					case "rebuild":
						inventoryCache.ConsumeRebuildItem(consumableItem, currentKartId, currentCupId, Close);
						break;
					case "teamRebuild":
						inventoryCache.ConsumeTeamRebuildItem(consumableItem, currentCupId, Close);
						break;
				}
			});
		}
		#endregion
		#region AnimatedViewController

		public override void OnPresent()
		{
			// Relays presentation and dismissal to outside listeners through the two events.
			AfterPresent?.Invoke();
		}

		public override void OnDismiss()
		{
			AfterDismiss?.Invoke();
		}
		#endregion
    }
}
