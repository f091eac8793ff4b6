/*
 * A popup with a title, a message and either no button, one button or two buttons. Each button
 * setup shows one button group, hides the other, and stores the callbacks that the click handlers
 * later invoke. In the two-button layout, each button can show a soft-currency or hard-currency
 * icon, picked by GetSpriteByIconType. Setup changes only the texts, so callers pair it with one
 * of the button setups.
 */
using System;
using BRIBEVEL.Kart.Client.UI.Framework;
using UnityEngine;
using UnityEngine.UI;

namespace BRIBEVEL.Kart.Client.UI.GenericPopup
{
    public class GenericPopupView : AnimatedViewUi
    {
        public enum IconType
        {
            /// <summary>
            /// IconTypeNone hides the icon. Soft and Hard select the matching serialized currency
            /// sprite.
            /// </summary>
            IconTypeNone,
            IconTypeSoft,
            IconTypeHard
        }
        [SerializeField] private Text textTitle;
        [SerializeField] private Text textMessage;
        [SerializeField] private GameObject twoButtons;
        [SerializeField] private GameObject singleButton;
        [SerializeField] private Text textButtonSingle;
        [SerializeField] private Text textButtonLeft;
        [SerializeField] private Text textButtonRight;
        [SerializeField] private Image iconButtonLeft;
        [SerializeField] private Image iconButtonRight;
        [SerializeField] private Sprite softCurrencyIcon;
        [SerializeField] private Sprite hardCurrencyIcon;

        /// <summary>
        /// A callback stays stored until the same setup runs again. Switching layouts does not
        /// clear the other layout's callbacks.
        /// </summary>
        private Action leftAction;
        private Action rightAction;
        private Action singleAction;

        public void SetupTwoButtons(string leftText, Action leftActionArg, string rightText, Action rightActionArg, IconType leftIcon, IconType rightIcon)
        {
            twoButtons.SetActive(true);
            singleButton.SetActive(false);
            textButtonLeft.text = leftText;
            textButtonRight.text = rightText;
            leftAction = leftActionArg;
            rightAction = rightActionArg;
            // For IconTypeNone the image is hidden, and its sprite is set to null by the lookup
            // below.
            iconButtonLeft.gameObject.SetActive(leftIcon != IconType.IconTypeNone);
            iconButtonRight.gameObject.SetActive(rightIcon != IconType.IconTypeNone);
            iconButtonLeft.sprite = GetSpriteByIconType(leftIcon);
            iconButtonRight.sprite = GetSpriteByIconType(rightIcon);
        }

        public void SetupSingleButton(string text, Action action)
        {
            twoButtons.SetActive(false);
            singleButton.SetActive(true);
            textButtonSingle.text = text;
            singleAction = action;
        }

        public void SetupNoButton()
        {
            // Hides both button groups but leaves any stored callbacks in place.
            twoButtons.SetActive(false);
            singleButton.SetActive(false);
        }

        public void Setup(string title, string message)
        {
            textTitle.text = title;
            textMessage.text = message;
        }

        public void OnLeftButtonClick()
        {
            // A button with no stored callback does nothing when clicked.
            leftAction?.Invoke();
        }

        public void OnRightButtonClick()
        {
            rightAction?.Invoke();
        }

        public void OnSingleButtonClick()
        {
            singleAction?.Invoke();
        }

        private Sprite GetSpriteByIconType(IconType type)
        {
            switch (type)
            {
                case IconType.IconTypeSoft:
                    return softCurrencyIcon;
                case IconType.IconTypeHard:
                    return hardCurrencyIcon;
                // Covers IconTypeNone.
                default:
                    return null;
            }
        }
    }
}
