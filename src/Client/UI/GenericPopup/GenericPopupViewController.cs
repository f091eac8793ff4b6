/*
 * Wraps GenericPopupView in a closeable controller and forwards each setup call unchanged to its
 * view. Presenting and dismissing do nothing extra.
 */
using System;
using BRIBEVEL.Kart.Client.UI.Framework;
using UnityEngine;

namespace BRIBEVEL.Kart.Client.UI.GenericPopup
{
    public class GenericPopupViewController : CloseableViewController<GenericPopupView>
    {
        public GenericPopupViewController(GameObject viewPrefab) : base(viewPrefab)
        {
        }

        public override void OnPresent()
        {
        }

        public override void OnDismiss()
        {
        }

        /// <summary>
        /// Both icons default to IconTypeNone, so two-button callers who omit them get buttons with
        /// no icons.
        /// </summary>
        public void SetupTwoButtons(string leftText, Action leftAction, string rightText, Action rightAction,
            GenericPopupView.IconType leftIcon = GenericPopupView.IconType.IconTypeNone,
            GenericPopupView.IconType rightIcon = GenericPopupView.IconType.IconTypeNone)
        {
            View.SetupTwoButtons(leftText, leftAction, rightText, rightAction, leftIcon, rightIcon);
        }

        public void SetupSingleButton(string text, Action action)
        {
            View.SetupSingleButton(text, action);
        }

        public void SetupNoButton()
        {
            View.SetupNoButton();
        }

        public void Setup(string title, string message)
        {
            View.Setup(title, message);
        }
    }
}
