// Stand-in for TextMeshPro's text components (TMP_Text, TextMeshProUGUI, TextMeshPro): text
// holders. Nothing is laid out; the preferred size is estimated from the lines and font size.
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro {
    public enum TextAlignmentOptions {
        TopLeft, Top, TopRight, TopJustified, Left, Center, Right, Justified, BottomLeft, Bottom, BottomRight, BottomJustified,
        BaselineLeft, Baseline, BaselineRight, BaselineJustified, MidlineLeft, Midline, MidlineRight, MidlineJustified
    }

    [Flags]
    public enum FontStyles { Normal = 0, Bold = 1, Italic = 2, Underline = 4, LowerCase = 8, UpperCase = 16, SmallCaps = 32, Strikethrough = 64, Superscript = 128, Subscript = 256, Highlight = 512 }

    public class TMP_FontAsset : ScriptableObject {
        public Material material;
    }

    public class TMP_Text : MaskableGraphic {
        [SerializeField] protected string m_text = string.Empty;
        [SerializeField] protected TMP_FontAsset m_fontAsset;
        [SerializeField] protected Material m_sharedMaterial;

        public virtual string text { get { return m_text; } set { m_text = value ?? string.Empty; } }
        public TMP_FontAsset font { get { return m_fontAsset; } set { m_fontAsset = value; } }
        public virtual Material fontSharedMaterial { get { return m_sharedMaterial; } set { m_sharedMaterial = value; } }
        public float fontSize { get; set; } = 36f;
        public FontStyles fontStyle { get; set; }
        public TextAlignmentOptions alignment { get; set; } = TextAlignmentOptions.TopLeft;
        public bool enableWordWrapping { get; set; } = true;
        public bool richText { get; set; } = true;

        public float alpha {
            get { return color.a; }
            set { Color c = color; c.a = value; color = c; }
        }

        public void SetText(string sourceText) { text = sourceText; }
        public void SetText(string sourceText, bool syncTextInputBox) { text = sourceText; }
        public void SetText(string sourceText, float arg0) { SetText(sourceText, new object[] { arg0 }); }
        public void SetText(string sourceText, float arg0, float arg1) { SetText(sourceText, new object[] { arg0, arg1 }); }
        public void SetText(string sourceText, float arg0, float arg1, float arg2) { SetText(sourceText, new object[] { arg0, arg1, arg2 }); }

        // "{0}" and "{0:2}" (two decimals) take the numbers, as TextMeshPro's SetText does.
        private void SetText(string format, object[] args) {
            for (int i = 0; i < args.Length; i++) args[i] = Convert.ToDouble(args[i]);
            text = string.Format(CultureInfo.InvariantCulture, System.Text.RegularExpressions.Regex.Replace(format, @"\{(\d):(\d)\}", "{$1:F$2}"), args);
        }

        public float preferredWidth {
            get {
                float widest = 0f;
                foreach (string line in m_text.Split('\n')) widest = Mathf.Max(widest, line.Length);
                return widest * fontSize * 0.5f;
            }
        }

        public float preferredHeight { get { return m_text.Length == 0 ? 0f : m_text.Split('\n').Length * fontSize * 1.2f; } }

        public void ForceMeshUpdate() { }
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TextMeshPro : TMP_Text { }
}
