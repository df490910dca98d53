// Stand-in for UnityEngine.UI.Text (the legacy UI text): holds its string and font settings.
namespace UnityEngine.UI {
    public class Text : MaskableGraphic {
        [SerializeField] private Font m_Font;
        [SerializeField] protected string m_Text = string.Empty;

        public virtual string text { get { return m_Text; } set { m_Text = value ?? string.Empty; } }
        public Font font { get { return m_Font; } set { m_Font = value; } }
        public int fontSize { get; set; } = 14;
        public TextAnchor alignment { get; set; }
    }
}
