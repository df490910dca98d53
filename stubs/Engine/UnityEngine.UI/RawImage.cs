// Stand-in for UnityEngine.UI.RawImage: holds its texture and the uv rect shown of it.
namespace UnityEngine.UI {
    public class RawImage : MaskableGraphic {
        [SerializeField] private Texture m_Texture;
        [SerializeField] private Rect m_UVRect = new Rect(0f, 0f, 1f, 1f);

        public Texture texture { get { return m_Texture; } set { m_Texture = value; } }
        public Rect uvRect { get { return m_UVRect; } set { m_UVRect = value; } }
        /// <summary>
        /// With no texture set this gives null; Unity's RawImage falls back to its material's
        /// texture or a white texture.
        /// </summary>
        public override Texture mainTexture { get { return m_Texture; } }

        public override void SetNativeSize() {
            if (m_Texture == null || rectTransform == null) return;
            rectTransform.anchorMax = rectTransform.anchorMin;
            rectTransform.sizeDelta = new Vector2(m_Texture.width * uvRect.width, m_Texture.height * uvRect.height);
        }
    }
}
