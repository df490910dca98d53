/*
 * Drives a confirm button's look from its interactable state. Refresh swaps the button's override
 * sprite and the text color between the full and disabled sets, then writes the stored text.
 * SetText stores the text and number flag so that a later font change can replay them through
 * Refresh.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DriftwoodIsland
{    
    public class ConfirmStatView : StatView
    {
        [SerializeField]
        Sprite FullBackground = null;
        [SerializeField]
        Sprite DisabledBackground = null;

        [SerializeField]
        ComplexFontColor fullColor;
        [SerializeField]
        ComplexFontColor disabledColor;

        public Button button = null;
        bool m_useNumbers = false;
        string m_text = string.Empty;

        public bool Interactable
        {
            get { return button.interactable; }
            set
            {
                button.interactable = value;
                Refresh();
            }
        }

        protected override void Awake()
        {
            base.Awake();
            // Hooking the callback here makes every font change re-apply the stored text and
            // number flag.
            if (fontReplace != null)
            {
                fontReplace.callback = OnFontChanged;
            }
        }

        private void OnFontChanged()
        {
            SetText(m_text, m_useNumbers);
        }

        public void SetText(string text, bool useNumbers = false)
        {
            m_useNumbers = useNumbers;
            m_text = text;
            Refresh();
        }

        public override void Refresh()
        {
            base.Refresh();

            if (fontReplace != null)
            {
                // When numbers are used, the "en" font replacement is requested; otherwise null is
                // passed to Replace.
                if(m_useNumbers)
                {
                    fontReplace.Replace("en");
                }
                else
                {
                    fontReplace.Replace(null);
                }
            }

            button.image.overrideSprite = button.interactable ? FullBackground : DisabledBackground;
            statText.color = FontManager.Data.GetShaderColor(button.interactable ? fullColor : disabledColor);
            statText.text = m_text;
        }

        public override void Clear()
        {
            // Only the stored text and flag are reset; the label and button are not refreshed
            // here.
            base.Clear();
            m_useNumbers = false;
            m_text = string.Empty;

        }
    }
}
