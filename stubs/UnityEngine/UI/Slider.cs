// Stand-in for UnityEngine.UI.Slider (Unity 2018/2019): a value in the default range 0 to 1 that raises onValueChanged.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float> { }

        [SerializeField] protected float m_Value;

        [SerializeField] private SliderEvent m_OnValueChanged = new SliderEvent();

        public virtual float value
        {
            get { return m_Value; }
            set
            {
                // Always 0 to 1; Unity clamps to minValue and maxValue.
                float newValue = Mathf.Clamp01(value);
                if (m_Value == newValue) return;
                m_Value = newValue;
                m_OnValueChanged.Invoke(newValue);
            }
        }
    }
}
