/*
 * Plays a click sound through AudioManager whenever the sibling Button is clicked, choosing the
 * back-button sound or the normal one from the Type field set in the inspector.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using BRIBEVEL.Kart.Client.UI.Framework;


namespace BRIBEVEL.Kart.Client.UI.Common {
    [RequireComponent(typeof(Button))]
    public class UiButton : MonoBehaviour {
        public enum ButtonType {
            Normal,
            BackButton,
        }

        public ButtonType Type;

        void Start() {
            GetComponent<Button>().onClick.AddListener(PlayClickButtonSound);
        }

        void PlayClickButtonSound() {
            switch (Type) {
                case ButtonType.Normal:
                    AudioManager.Instance.PlayButtonClick();
                    break;
                case ButtonType.BackButton:
                    AudioManager.Instance.PlayBackButtonClick();
                    break;
                default:
                    // Reached only by a Type value outside the enum, for example one cast from an
                    // int.
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
