// Stand-in for UnityEngine.UI.Graphic and MaskableGraphic: the base of everything the UI draws.
// Nothing is drawn; a graphic holds its color and material.
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
    public class Graphic : UIBehaviour {
        [SerializeField] protected Material m_Material;
        [SerializeField] private Color m_Color = Color.white;

        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
        public virtual Material material { get { return m_Material; } set { m_Material = value; } }
        public virtual Texture mainTexture { get { return null; } }
        public RectTransform rectTransform { get { return transform as RectTransform; } }

        public virtual void SetMaterialDirty() { }
        public virtual void SetNativeSize() { }
    }

    public class MaskableGraphic : Graphic { }
}
