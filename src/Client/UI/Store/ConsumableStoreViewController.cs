/*
 * Grid of store consumables limited to the given item types. The constructor builds the cell
 * collection and fills it once. Each cell view is made from a one-unit consumable item, and a
 * click opens the buy popup for that id, handing it whatever buy callback is set at that moment.
 */
using System;
using System.Linq;
using BRIBEVEL.Kart.Client.UI.Common;
using BRIBEVEL.Kart.Client.UI.Framework;
using UnityEngine;
using BRIBEVEL.Kart.Client.Metagame;

namespace BRIBEVEL.Kart.Client.UI.Store
{
	public class ConsumableStoreViewController : RootViewController<StoreItemsView>, ICellCollectionDelegate
	{
		private readonly ViewControllerFactory vcFactory;
		private readonly ViewFactory vFactory;
		private readonly ItemFactory iFactory;
		private readonly MetagameItemConfig metagameItemConfig;

		private CellCollectionController cellController;
		private readonly string[] itemTypes;
		private event Action<string> OnBuyCallback;

		#region Construction
		
		public ConsumableStoreViewController(GameObject viewPrefab, SceneWireframe wireframe, Transform parent, 
			ViewControllerFactory vcFactory,
			ViewFactory vFactory,
			ItemFactory iFactory,
			MetagameItemConfig metagameItemConfig,
			string[] itemTypes) 
			: base(viewPrefab, wireframe, parent)
		{
			this.metagameItemConfig = metagameItemConfig;
			
			this.vcFactory = vcFactory;
			this.vFactory = vFactory;
			this.iFactory = iFactory;
			this.itemTypes = itemTypes;
			Setup();
		}
		#endregion
		#region Setup

		private void Setup()
		{
			cellController = new CellCollectionController(-1, this, View.CellCollection);
			UpdateCells();
		}

		#endregion
		#region AnimatedViewController

		public override void OnPresent()
		{
			cellController.PerformAnimation(CellTransition.Scale);
		}

		public override void OnDismiss()
		{
		}

		public override void OnApplicationFocus(bool focus)
		{
		}

		public override void OnApplicationPause(bool pause)
		{
		}

		#endregion
		#region Cells

		private void UpdateCells()
		{
			// Keeps store consumable ids whose type is in itemTypes; each cell carries only the
			// id, and an empty result turns on the no-item view.
			Cell[] cells = metagameItemConfig.GetStoreConsumableIds().Where(i => itemTypes.Contains(metagameItemConfig.GetConsumableType(i))).Select(k =>
				new Cell
				{
					ItemId = k
				}).ToArray();
			View.SetNoItemViewEnabled(!cells.Any());

			cellController.Reset(cells, CreateConsumableStoreCellView, CellTransition.Scale);
		}
		
		private CellView CreateConsumableStoreCellView(CellContext ctx)
		{
			// The cell is built from an item created with amount 1, one unit per cell; the buy
			// popup handles the quantity.
			var view = vFactory.CreateConsumableStoreCellView(View.GridContent, iFactory.CreateConsumableItem(ctx.ItemId, 1));
			view.SetupInput(ctx.Index, OnCellClick);
			return view;
		}
		
		private void OnCellClick(CellView cv)
		{
			// Maps the clicked view back to its id through the index given in SetupInput.
			string consumableId = cellController.AllCells()[cv.Index].ItemId;
			BuyConsumableItemPopupViewController vc = vcFactory.CreateBuyConsumableItemPopupViewController(Wireframe, consumableId);
			// Passes the delegate value current at click time; SetBuyCallback calls made later do
			// not reach popups that are already open.
			vc.SetBuyCallback(OnBuyCallback);
			vc.PresentOver(Wireframe.CurrentViewController);
		}
		#endregion

		public void SetBuyCallback(Action<string> action)
		{
			OnBuyCallback = action;
		}

		bool ICellCollectionDelegate.CanSelectCell(int tag)
		{
			// Cells cannot be selected; clicks go through OnCellClick instead.
			return false;
		}

		void ICellCollectionDelegate.OnCellsUpdated(int tag)
		{ }
	}
}
