/*
 * Popup view listing up to three IAP offers; each slot is shown only when its item is non-null,
 * and it reports clicks by its index.
 */
using System;
using BRIBEVEL.Kart.Client.UI.Common;
using BRIBEVEL.Kart.Client.UI.Framework;
using UnityEngine;
using UnityEngine.UI;

namespace BRIBEVEL.Kart.Client.UI.Store
{
	public class BuyIapPopupView : AnimatedViewUi
	{
		[SerializeField] private Text titleLabel;
		[SerializeField] private IapCellView[] iapViews;
    
		private Action<int> onOfferClick;
		private Action onClose;
    
		public void Setup(string title, Client.Metagame.IapItem[] iaps, Sprite[] iapSprites, Action<int> offerClickAction, Action closeAction)
		{
			titleLabel.text = title;
			for(int i = 0; i < iaps.Length; i++)
			{
				iapViews[i].gameObject.SetActive(iaps[i] != null);
				if(iaps[i] != null)
				{
					iapViews[i].Setup(iaps[i], iapSprites[i]);
					// The lambda reads onOfferClick at click time, so assigning the field after
					// the loop still takes effect.
					iapViews[i].SetupInput(i, (CellView cv) => onOfferClick?.Invoke(cv.Index));
				}
			}
			onOfferClick = offerClickAction;
			onClose = closeAction;
		}
    
		public void OnClose()
		{
			onClose?.Invoke();
		}
	}
}
