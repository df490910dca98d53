// Stand-in for UnityEngine.UI.Image: holds its sprite (or override sprite), fill and image type.
namespace UnityEngine.UI {
    public class Image : MaskableGraphic {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }

        [SerializeField] private Sprite m_Sprite;
        private Sprite m_OverrideSprite;
        [SerializeField] private Type m_Type = Type.Simple;
        [SerializeField] private float m_FillAmount = 1f;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public Sprite overrideSprite { get { return activeSprite; } set { m_OverrideSprite = value; } }
        private Sprite activeSprite { get { return m_OverrideSprite != null ? m_OverrideSprite : m_Sprite; } }
        public Type type { get { return m_Type; } set { m_Type = value; } }
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
        public FillMethod fillMethod { get; set; } = FillMethod.Radial360;
        public int fillOrigin { get; set; }
        public bool fillClockwise { get; set; } = true;
        public bool fillCenter { get; set; } = true;
        public bool preserveAspect { get; set; }
        public float alphaHitTestMinimumThreshold { get; set; }

        public override Texture mainTexture { get { Sprite s = activeSprite; return s != null ? s.texture : null; } }
        public float preferredWidth { get { Sprite s = activeSprite; return s != null ? s.rect.width : 0f; } }
        public float preferredHeight { get { Sprite s = activeSprite; return s != null ? s.rect.height : 0f; } }

        // Sizes the rect to the sprite's pixel size, as the inspector's "Set Native Size" does.
        public override void SetNativeSize() {
            Sprite s = activeSprite;
            if (s == null || rectTransform == null) return;
            rectTransform.anchorMax = rectTransform.anchorMin;
            rectTransform.sizeDelta = new Vector2(s.rect.width, s.rect.height);
        }
    }
}
