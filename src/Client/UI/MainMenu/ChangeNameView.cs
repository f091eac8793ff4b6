/*
 * Dialog for entering a player name: Setup stores the confirm and cancel callbacks and localizes
 * the button labels, SetupInputField fills and focuses the field, and the button handlers pass the
 * typed text or the cancel out to those callbacks.
 */
using System;
using DG.Tweening;
using BRIBEVEL.Kart.Client.UI.Framework;
using BRIBEVEL.Kart.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace BRIBEVEL.Kart.Client.UI.MainMenu
{
    public class ChangeNameView : AnimatedViewUi
    {
        [SerializeField] private Text cancelLabel;
        [SerializeField] private Text changeLabel;
        [SerializeField] private GameObject cancelBtn;
        [SerializeField] private InputField nameInputField;
        [SerializeField] private RectTransform namingRulesRectTransform;
        
        private Action<string> onChangeName;
        private Action onCancel;

        public void Setup(Action<string> changeNameCallback, Action cancelCallback)
        {
            onChangeName = changeNameCallback;
            onCancel = cancelCallback;
            cancelLabel.text = Localization.Get("cancel");
            changeLabel.text =  Localization.Get("change");
        }

        public void SetupInputField(string playerName)
        {
            nameInputField.text = playerName;
            // Focuses the field so typing can start without tapping it first.
            nameInputField.ActivateInputField();
        }

        public void ChangeName()
        {
            onChangeName?.Invoke(nameInputField.text);
        }

        public void SetClosable(bool isCloseable)
        {
            cancelBtn.SetActive(isCloseable);
        }

        public void ReinforceNamingRules()
        {
            // Resetting the scale first keeps a repeated punch from starting at a size left over
            // by an earlier, unfinished one.
            namingRulesRectTransform.localScale = Vector3.one;
            namingRulesRectTransform.DOPunchScale(new Vector3(0.2f, 0.2f, 0.2f), 0.4f, 5, 1f);
        }
        
        public void Cancel()
        {
            onCancel?.Invoke();
        }
    }
}
