/*
 * Popup view for buying a consumable. The controller hands it four actions plus the item data, and
 * the public callbacks, wired to buttons, only forward to those actions. The view keeps no
 * quantity or price itself; after each change the controller pushes the amount and total cost back
 * through SetBuyValues and SetBuyCost.
 */
using System;
using BRIBEVEL.Kart.Client.UI.Framework;
using BRIBEVEL.Kart.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace BRIBEVEL.Kart.Client.UI.Store
{
	public class BuyConsumableItemPopupView : AnimatedViewUi
	{
		[Header("Static Text")]
		[SerializeField] private Text itemName;
		[SerializeField] private Text buyLabel;

		[Header("Others")]
		[SerializeField] private Text itemOwned;
		[SerializeField] private Image itemImage;
		[SerializeField] private Text buyAmount;
		[SerializeField] private Button increase;
		[SerializeField] private Button decrease;
		
		private Action onClose;
		private Action onBuy;
		private Action onAmountIncrease;
		private Action onAmountDecrease;

		/// <summary>
		/// The actions are stored before any text is filled, so button presses after this call
		/// reach the controller; presses before it find null actions and do nothing.
		/// </summary>
		public void Setup(Action closeAction, Action buyAction, Action amountIncreaseAction, Action amountDecreaseAction, 
			Sprite itemSprite, string item, int amountOwned, int maxAmountOwned)
		{
			
			onClose = closeAction;
			onBuy = buyAction;
			onAmountIncrease = amountIncreaseAction;
			onAmountDecrease = amountDecreaseAction;
			itemName.text = item;
			itemImage.sprite = itemSprite;
			SetOwnedAmount(amountOwned, maxAmountOwned);
		}

		private void SetOwnedAmount(int amountOwned, int maxAmountOwned)
		{
			// Shows ownership as owned over capacity, for example 3/10.
			itemOwned.text = string.Format("{0}/{1}", amountOwned, maxAmountOwned);
		}
		
		public void SetBuyValues(int amountToBuy)
		{
			buyAmount.text = string.Format("{0}", amountToBuy);
		}
		
		public void SetBuyCost(int buyCost)
		{
			buyLabel.text = string.Format("{0}", buyCost);
		}

		#region Callbacks

		public void OnClose()
		{
			onClose?.Invoke();
		}
		
		public void OnAmountIncrease()
		{
			onAmountIncrease?.Invoke();
		}
		
		public void OnAmountDecrease()
		{
			onAmountDecrease?.Invoke();
		}

		public void OnBuy()
		{
			onBuy?.Invoke();
		}
		#endregion
	}
}
