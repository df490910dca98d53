/*
 * Pooled row with an icon, a main text and an optional subtext. For languages in
 * Localization.Replacables, the main text font switches to the current language only when
 * localized is true; otherwise it uses the "en" font.
 */
using TinkerIsland.Game.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace TinkerIsland.Game.Garden
{
    public class GardenPopupLevelStartItem : Poolable
    {
        [SerializeField] Image icon;
        [SerializeField] TMPro.TextMeshProUGUI text;
        [SerializeField] TMPro.TextMeshProUGUI textSub;

        public GardenPopupLevelStartItem Init(GameGarden garden, Sprite icon, string text, string textSub, bool localized = false)
        {
            if (Localization.Replacables.Contains(Localization.currentCode))
            {
                if (localized) this.text.GetComponent<FontReplace>().Replace(Localization.currentCode);
                else this.text.GetComponent<FontReplace>().Replace("en");
            }

            this.icon.sprite = icon;
            // Sizes the icon to the sprite's native pixel size.
            this.icon.SetNativeSize();

            this.text.text = text;

            // The subtext is hidden when it is null or empty.
            this.textSub.gameObject.SetActive(!string.IsNullOrEmpty(textSub));
            this.textSub.text = textSub;

            return this;
        }

        public override void Destroy()
        {
            base.Destroy();
        }
    }
}
