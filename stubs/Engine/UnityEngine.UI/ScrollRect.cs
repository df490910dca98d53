// Stand-in for UnityEngine.UI.ScrollRect: there is no layout or dragging, so it holds the scroll
// position that callers set; a change of position invokes onValueChanged.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
    public class ScrollRect : UIBehaviour {
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }

        [SerializeField] private RectTransform m_Content;
        [SerializeField] private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();
        private Vector2 position = new Vector2(0f, 1f);

        public RectTransform content { get { return m_Content; } }

        public Vector2 normalizedPosition {
            get { return position; }
            set {
                Vector2 v = new Vector2(Mathf.Clamp01(value.x), Mathf.Clamp01(value.y));
                if (v == position) return;
                position = v;
                m_OnValueChanged.Invoke(position);
            }
        }

        public float verticalNormalizedPosition {
            get { return position.y; }
            set { normalizedPosition = new Vector2(position.x, value); }
        }
    }
}
