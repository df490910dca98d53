// Stand-in for UnityEngine.UI.InputField: holds the typed text; setting it invokes the
// value-changed event.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI {
    public class InputField : Selectable {
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }

        [SerializeField] protected string m_Text = string.Empty;
        [SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();

        /// <summary>
        /// This has only a getter and is never assigned, so it stays 0 and SetText never truncates;
        /// Unity's InputField lets callers set a limit.
        /// </summary>
        public int characterLimit { get; }

        public string text {
            get { return m_Text; }
            set { SetText(value, true); }
        }

        private void SetText(string input, bool sendCallback) {
            input = input ?? string.Empty;
            if (characterLimit > 0 && input.Length > characterLimit) input = input.Substring(0, characterLimit);
            if (m_Text == input) return;
            m_Text = input;
            if (sendCallback) m_OnValueChanged.Invoke(m_Text);
        }
    }
}
