// Stand-in for UnityEngine.UI.Button: holds the onClick event that a press invokes.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI {
    public class Button : Selectable {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get { return m_OnClick; } }
    }
}
