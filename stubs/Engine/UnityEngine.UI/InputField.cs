// Stand-in for UnityEngine.UI.InputField: holds the typed text; setting it invokes
// onValueChanged, and EndEdit (the user leaving the field) invokes onEndEdit.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI {
    public class InputField : Selectable {
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }

        [SerializeField] protected string m_Text = string.Empty;
        [SerializeField] private SubmitEvent m_OnEndEdit = new SubmitEvent();
        [SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();

        public SubmitEvent onEndEdit { get { return m_OnEndEdit; } set { m_OnEndEdit = value; } }
        public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public int characterLimit { get; set; }
        public bool isFocused { get { return false; } }

        public string text {
            get { return m_Text; }
            set { SetText(value, true); }
        }

        public void SetTextWithoutNotify(string input) { SetText(input, false); }

        public void EndEdit() { m_OnEndEdit.Invoke(m_Text); }

        private void SetText(string input, bool sendCallback) {
            input = input ?? string.Empty;
            if (characterLimit > 0 && input.Length > characterLimit) input = input.Substring(0, characterLimit);
            if (m_Text == input) return;
            m_Text = input;
            if (sendCallback) m_OnValueChanged.Invoke(m_Text);
        }
    }
}
