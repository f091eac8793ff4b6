/*
 * Popup frame for the item store: it shows a title, exposes StorePanel as the parent for the
 * embedded store, and forwards the close button to the given action.
 */
using System;
using BRIBEVEL.Kart.Client.UI.Framework;
using UnityEngine;
using UnityEngine.UI;

namespace BRIBEVEL.Kart.Client.UI.Store
{
	public class BuyItemPopupView : AnimatedViewUi
	{
		[Header("Static Text")]
		[SerializeField] private Text title;
		public Transform StorePanel;

		private Action onClose;
		
		public void Setup(string titleText, Action closeAction)
		{
			onClose = closeAction;
			title.text = titleText;
		}

		#region Callbacks

		public void OnClose()
		{
			onClose?.Invoke();
		}

		#endregion
    }
}
