// Stand-in for TextMeshPro's text components (TMP_Text, TextMeshProUGUI): text holders. Nothing is
// laid out.
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro {
    public enum TextAlignmentOptions {
        TopLeft, Top, TopRight, TopJustified, Left, Center, Right, Justified, BottomLeft, Bottom, BottomRight, BottomJustified,
        BaselineLeft, Baseline, BaselineRight, BaselineJustified, MidlineLeft, Midline, MidlineRight, MidlineJustified
    }

    public class TMP_FontAsset : ScriptableObject {
        public Material material;
    }

    /// <summary>
    /// TMP_Text can be created and added as a component here. In TextMeshPro it is abstract, and
    /// only its subclasses, such as TextMeshProUGUI, are components.
    /// </summary>
    public class TMP_Text : MaskableGraphic {
        [SerializeField] protected string m_text = string.Empty;
        [SerializeField] protected TMP_FontAsset m_fontAsset;
        [SerializeField] protected Material m_sharedMaterial;

        public virtual string text { get { return m_text; } set { m_text = value ?? string.Empty; } }
        public TMP_FontAsset font { get { return m_fontAsset; } set { m_fontAsset = value; } }
        public virtual Material fontSharedMaterial { get { return m_sharedMaterial; } set { m_sharedMaterial = value; } }
        public float fontSize { get; set; } = 36f;
        public TextAlignmentOptions alignment { get; set; } = TextAlignmentOptions.TopLeft;

        public void SetText(string sourceText) { text = sourceText; }
        public void SetText(string sourceText, bool syncTextInputBox) { text = sourceText; }
        public void SetText(string sourceText, float arg0) { SetText(sourceText, new object[] { arg0 }); }

        // "{0}" and "{0:2}" (two decimals) take the numbers, as TextMeshPro's SetText does.
        private void SetText(string format, object[] args) {
            for (int i = 0; i < args.Length; i++) args[i] = Convert.ToDouble(args[i]);
            text = string.Format(CultureInfo.InvariantCulture, System.Text.RegularExpressions.Regex.Replace(format, @"\{(\d):(\d)\}", "{$1:F$2}"), args);
        }
    }

    public class TextMeshProUGUI : TMP_Text { }
}
