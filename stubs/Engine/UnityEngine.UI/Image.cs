// Stand-in for UnityEngine.UI.Image: holds its sprite (or override sprite).
namespace UnityEngine.UI {
    public class Image : MaskableGraphic {
        [SerializeField] private Sprite m_Sprite;
        private Sprite m_OverrideSprite;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public Sprite overrideSprite { get { return activeSprite; } set { m_OverrideSprite = value; } }
        private Sprite activeSprite { get { return m_OverrideSprite != null ? m_OverrideSprite : m_Sprite; } }

        public override Texture mainTexture { get { Sprite s = activeSprite; return s != null ? s.texture : null; } }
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
