// Stand-in for UnityEngine.UI.InputField (Unity 2018/2019): holds its text and raises onValueChanged; no keyboard.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        [Serializable]
        public class OnChangeEvent : UnityEvent<string> { }

        [SerializeField] protected string m_Text = string.Empty;

        [SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();

        public string text
        {
            get { return m_Text; }
            set
            {
                string newText = value ?? string.Empty;
                if (m_Text == newText) return;
                m_Text = newText;
                m_OnValueChanged.Invoke(m_Text);
            }
        }

        public bool isFocused { get; private set; }

        // Takes the focus; there is no on-screen keyboard to open.
        public void ActivateInputField()
        {
            isFocused = true;
        }
    }
}
