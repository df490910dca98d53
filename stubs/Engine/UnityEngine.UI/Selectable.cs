// Stand-in for UnityEngine.UI.Selectable: the base of the interactive widgets. A widget takes
// input when it is interactable, active, and no parent CanvasGroup blocks interaction.
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
    public class Selectable : UIBehaviour {
        [SerializeField] private bool m_Interactable = true;
        private Graphic m_TargetGraphic;

        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
        public Graphic targetGraphic { get { return m_TargetGraphic; } set { m_TargetGraphic = value; } }
        public Image image { get { return m_TargetGraphic as Image; } set { m_TargetGraphic = value; } }

        public virtual bool IsInteractable() {
            if (!m_Interactable) return false;
            foreach (CanvasGroup group in GetComponentsInParent<CanvasGroup>())
                if (!group.interactable) return false;
            return true;
        }

        public virtual void Select() {
            if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject);
        }
    }
}
