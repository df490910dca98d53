// Stand-in for UnityEngine.UI.Toggle: the game takes only its event type (ToggleEvent).
using System;
using UnityEngine.Events;

namespace UnityEngine.UI {
    public class Toggle : Selectable {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
    }
}
