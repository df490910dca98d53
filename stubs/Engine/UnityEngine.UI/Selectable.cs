// Stand-in for UnityEngine.UI.Selectable: the base of the interactive widgets, holding whether the
// widget is interactable.
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
    public class Selectable : UIBehaviour {
        [SerializeField] private bool m_Interactable = true;
        private Graphic m_TargetGraphic;

        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
        public Image image { get { return m_TargetGraphic as Image; } }
    }
}
