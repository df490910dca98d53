// Stand-in for UnityEngine.UI.Slider: value is kept between its minimum and maximum and a change
// invokes onValueChanged.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI {
    public class Slider : Selectable {
        [Serializable] public class SliderEvent : UnityEvent<float> { }

        /// <summary>
        /// Unity exposes these through the public minValue, maxValue and wholeNumbers properties;
        /// here they have no public setters, so a caller can change only value.
        /// </summary>
        [SerializeField] private float m_MinValue;
        [SerializeField] private float m_MaxValue = 1f;
        [SerializeField] private bool m_WholeNumbers;
        [SerializeField] private float m_Value;
        public SliderEvent onValueChanged = new SliderEvent();

        public float value { get { return m_WholeNumbers ? Mathf.Round(m_Value) : m_Value; } set { Set(value, true); } }

        private void Set(float input, bool sendCallback) {
            float v = Mathf.Clamp(input, Mathf.Min(m_MinValue, m_MaxValue), Mathf.Max(m_MinValue, m_MaxValue));
            if (m_WholeNumbers) v = Mathf.Round(v);
            if (m_Value == v) return;
            m_Value = v;
            if (sendCallback) onValueChanged.Invoke(v);
        }
    }
}
