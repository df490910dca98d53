// Stand-in for UnityEngine.UI.ScrollRect: there is no layout or dragging, so it holds the scroll
// position and velocity that callers set; a change of position invokes onValueChanged.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
    public class ScrollRect : UIBehaviour {
        public enum MovementType { Unrestricted, Elastic, Clamped }
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }

        [SerializeField] private RectTransform m_Content;
        [SerializeField] private RectTransform m_Viewport;
        [SerializeField] private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();
        private Vector2 position = new Vector2(0f, 1f);

        public RectTransform content { get { return m_Content; } set { m_Content = value; } }
        public RectTransform viewport { get { return m_Viewport; } set { m_Viewport = value; } }
        public ScrollRectEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public bool horizontal { get; set; } = true;
        public bool vertical { get; set; } = true;
        public bool inertia { get; set; } = true;
        public MovementType movementType { get; set; } = MovementType.Elastic;
        public Vector2 velocity { get; set; }

        public Vector2 normalizedPosition {
            get { return position; }
            set {
                Vector2 v = new Vector2(Mathf.Clamp01(value.x), Mathf.Clamp01(value.y));
                if (v == position) return;
                position = v;
                m_OnValueChanged.Invoke(position);
            }
        }

        public float horizontalNormalizedPosition {
            get { return position.x; }
            set { normalizedPosition = new Vector2(value, position.y); }
        }

        public float verticalNormalizedPosition {
            get { return position.y; }
            set { normalizedPosition = new Vector2(position.x, value); }
        }

        public void StopMovement() { velocity = Vector2.zero; }
    }
}
