/*
 * Fills and animates the promotional dialog. A caller first hands over sprite data with SetContent
 * and a close callback with AddEvent, then builds the banner by spawning pooled prefabs under
 * livePackBanner through the AddPrefab overloads for images, texts, buttons and plain elements.
 * Every spawned transform is recorded in items. Show scales the dialog up from 0.2 to full size.
 * Hide scales it back down, and when that finishes, OnHideEnd despawns every item and fires the
 * event.
 */
using DG.Tweening;
using PathologicalGames;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DriftwoodIsland;
namespace DriftwoodIsland
{
    public class LivePackView : DialogView
    {
        [SerializeField]
        [Header("Button")]
        private Button buttonOK;
        [SerializeField]
        private RectTransform content;
        [SerializeField]
        private TextMeshProUGUI title;
        [SerializeField]
        private ScrollRect scrollRect;
        [Header("Container")]
        [SerializeField]
        private RectTransform _container;
        [SerializeField]
        public LivePackBanner livePackBanner;
        /// <summary>
        /// OnHideEnd calls Invoke on this without a check, so AddEvent has to run before the dialog
        /// finishes closing.
        /// </summary>
        private Logic.LivePackEvent ev;
        /// <summary>
        /// Keyed first by banner id, then by image index within that banner.
        /// </summary>
        private Dictionary<string, Dictionary<int, LivePackSpriteData>> spriteData;
        private const float padding = 110f;
        /// <summary>
        /// Applied as the dialog's height each time Show runs.
        /// </summary>
        private float height = 462f;
        /// <summary>
        /// Every transform spawned for the current banner; ClearItems returns them to the pool, and
        /// HasContent reads the count.
        /// </summary>
        private List<Transform> items = new List<Transform>();
        public void SetContent(Dictionary<string, Dictionary<int, LivePackSpriteData>> data)
        {
            spriteData = data;
        }
        public void OnBuyClick()
        {
            Game.Navigation.Back(this.gameObject);
        }
        /// <summary>
        /// Spawns an image element and gives it the sprite stored under spriteData[id][imageCount].
        /// </summary>
        public RectTransform AddPrefab(string prefab, string id, int imageCount)
        {
            Transform item = PoolManager.Pools["livePackPool"].Spawn(prefab, livePackBanner.transform);
            var image = item.GetComponent<GeneralImage>();
            SetSprite(id, imageCount, image);
            items.Add(item);
            return (RectTransform)item;
        }
        public RectTransform AddPrefab(string prefab, string id, BannerTextData bannerText)
        {
            Transform item = PoolManager.Pools["livePackPool"].Spawn(prefab, livePackBanner.transform);
            SetTexts(bannerText, item.GetComponent<TextMeshProUGUI>());
            items.Add(item);
            return (RectTransform)item;
        }
        /// <summary>
        /// Button index 0 starts a fresh payload list, so a banner's buttons must be added in order
        /// 0, 1, 2 and so on, because a click reads payloads[buttonCount]. The lambda captures its
        /// own buttonCount; with three buttons, clicking the second calls Clicked(1, payloads[1]).
        /// </summary>
        public RectTransform AddPrefab(string prefab, string id, int buttonCount, LivePackType lpType, List<string> payload, LivePackManager manager, BannerTextData buttonText = default(BannerTextData))
        {
            if (buttonCount == 0)
            {
                livePackBanner.payloads = new List<LivePackPayLoad>();
            }
            Transform item = PoolManager.Pools["livePackPool"].Spawn(prefab, livePackBanner.transform);
            livePackBanner.payloads.Add(new LivePackPayLoad(lpType, payload));
            Button button = item.GetComponent<Button>();
            button.onClick.AddListener(() =>
            {
                manager.Clicked(buttonCount, livePackBanner.payloads[buttonCount]);
            });
            // Price text needs both English text and an IAP type, and payload[0] is taken as the
            // SKU.
            if (!(string.IsNullOrEmpty(buttonText.en)) && lpType == LivePackType.IAP)
            {
                AssignButtonText(buttonText, button.GetComponentInChildren<TextMeshProUGUI>(), payload[0]);
            }
            livePackBanner.buttons.Add(button);
            items.Add(item);
            return (RectTransform)item;
        }

        public RectTransform AddPrefab(string prefab, string id)
        {
            Transform item = PoolManager.Pools["livePackPool"].Spawn(prefab, livePackBanner.transform);
            items.Add(item);
            return (RectTransform)item;

        }
        /// <summary>
        /// When the id or its image index is absent, the image keeps whatever sprite and height it
        /// already has.
        /// </summary>
        private void SetSprite(string id, int imageCount, GeneralImage image)
        {
            Dictionary<int, LivePackSpriteData> bannerSprites;
            spriteData.TryGetValue(id, out bannerSprites);
            if (bannerSprites != null)
            {
                Debug.Log("assign image");
                Debug.Log(imageCount);
                LivePackSpriteData spriteInfo;
                if (!bannerSprites.TryGetValue(imageCount, out spriteInfo))
                    return;
                Debug.Log(spriteInfo.sprite);
                image.images[0].sprite = spriteInfo.sprite;
                // Keeps the sprite's aspect ratio at a fixed width of 188; a 400×200 sprite gets
                // 200/400 × 188 = 94.
                image.layoutElement.preferredHeight = (((float)spriteInfo.height) / ((float)spriteInfo.width)) * 188;


            }
        }

        /// <summary>
        /// Acts only when the localized text contains a "{0}" placeholder. SetTexts first styles
        /// the text and writes it, then the placeholder is replaced by the price and currency code
        /// in upper case. For example, "BUY {0}" with 4.99 and USD becomes "BUY 4.99 USD". If no
        /// product is found, the literal "{0}" stays in the label.
        /// </summary>
        private void AssignButtonText(BannerTextData buttonText, TextMeshProUGUI tmpText, string sku)
        {
            string text = GetLocalization(buttonText);
            if (text.Contains("{0}"))
            {
                SetTexts(buttonText, tmpText);
                var product = BillingManager.instance.GetProductWithSku(sku);
                if (product != null && product.product != null)
                {
                    decimal price = product.product.metadata.localizedPrice;
                    string currency = product.product.metadata.isoCurrencyCode;
                    string priceString = string.Format("{0} {1}", price, currency).ToUpper();
                    tmpText.text = string.Format(tmpText.text, priceString);
                }
            }
        }
        /// <summary>
        /// Each style is applied only when its info field is set. Case is changed on the string
        /// before it is assigned, so an upper-cased "{0}" still works as a format placeholder
        /// afterwards.
        /// </summary>
        private void SetTexts(BannerTextData bannerText, TextMeshProUGUI tmpText)
        {
            var text = GetLocalization(bannerText);
            if (!(string.IsNullOrEmpty(bannerText.info.fontType)))
            {
                SetFont(tmpText, bannerText.info.fontType);
            }
            if (bannerText.info.fontColor != null && bannerText.info.fontColor.Count == 3)
            {
                SetColor(tmpText, bannerText.info.fontColor);
            }
            if (!(string.IsNullOrEmpty(bannerText.info.alignment)))
            {
                SetAlignment(tmpText, bannerText.info.alignment);
            }
            if (!(string.IsNullOrEmpty(bannerText.info.fontCase)))
            {
                text = SetCase(text, bannerText.info.fontCase);
            }
            tmpText.text = text;


        }

        public void SetTitle(BannerTextData titleStrings)
        {
            title.SetText(GetLocalization(titleStrings));
        }
        private void SetAlignment(TextMeshProUGUI tmpro, string alignment)
        {
            tmpro.alignment = GetAlignment(alignment);
        }
        /// <summary>
        /// Matching is exact and case-sensitive; any other name, including an empty one, gives
        /// TopLeft.
        /// </summary>
        private TextAlignmentOptions GetAlignment(string alignment)
        {
            var toAlign = TextAlignmentOptions.TopLeft;
            switch (alignment)
            {
                case "TopLeft":
                    toAlign = TextAlignmentOptions.TopLeft;
                    break;
                case "Top":
                    toAlign = TextAlignmentOptions.Top;
                    break;
                case "TopRight":
                    toAlign = TextAlignmentOptions.TopRight;
                    break;
                case "TopJustified":
                    toAlign = TextAlignmentOptions.TopJustified;
                    break;
                case "Left":
                    toAlign = TextAlignmentOptions.Left;
                    break;
                case "Center":
                    toAlign = TextAlignmentOptions.Center;
                    break;
                case "Right":
                    toAlign = TextAlignmentOptions.Right;
                    break;
                case "Justified":
                    toAlign = TextAlignmentOptions.Justified;
                    break;
                case "BottomLeft":
                    toAlign = TextAlignmentOptions.BottomLeft;
                    break;
                case "Bottom":
                    toAlign = TextAlignmentOptions.Bottom;
                    break;
                case "BottomRight":
                    toAlign = TextAlignmentOptions.BottomRight;
                    break;
                case "BottomJustified":
                    toAlign = TextAlignmentOptions.BottomJustified;
                    break;
                case "BaselineLeft":
                    toAlign = TextAlignmentOptions.BaselineLeft;
                    break;
                case "Baseline":
                    toAlign = TextAlignmentOptions.Baseline;
                    break;
                case "BaselineRight":
                    toAlign = TextAlignmentOptions.BaselineRight;
                    break;
                case "BaselineJustified":
                    toAlign = TextAlignmentOptions.BaselineJustified;
                    break;
                case "MidlineLeft":
                    toAlign = TextAlignmentOptions.MidlineLeft;
                    break;
                case "Midline":
                    toAlign = TextAlignmentOptions.Midline;
                    break;
                case "MidlineRight":
                    toAlign = TextAlignmentOptions.MidlineRight;
                    break;
                case "MidlineJustified":
                    toAlign = TextAlignmentOptions.MidlineJustified;
                    break;
                default:
                    toAlign = TextAlignmentOptions.TopLeft;
                    break;
            }
            return toAlign;
        }

        /// <summary>
        /// Chooses the field for the current language code and falls back to English only for codes
        /// it does not list. An empty translation for a listed language is returned as it is.
        /// </summary>
        public static string GetLocalization(BannerTextData bannerText)
        {
            string text;
            switch (Localization.currentCode)
            {
                case "en":
                    text = bannerText.en;
                    break;
                case "es":
                    text = bannerText.es;
                    break;
                case "de":
                    text = bannerText.de;
                    break;
                case "fr":
                    text = bannerText.fr;
                    break;
                case "it":
                    text = bannerText.it;
                    break;
                case "pt":
                    text = bannerText.pt;
                    break;
                case "ru":
                    text = bannerText.ru;
                    break;
                case "tr":
                    text = bannerText.tr;
                    break;
                default:
                    text = bannerText.en;
                    break;
            }
            return text;
        }
        private void SetFont(TextMeshProUGUI tmpro, string font)
        {
        }
        /// <summary>
        /// All three parts must parse, or the colour stays as it was; alpha is left at the Color
        /// constructor's default of 1.
        /// </summary>
        private void SetColor(TextMeshProUGUI tmpro, List<string> color)
        {
            if (float.TryParse(color[0], NumberStyles.Float, CultureInfo.InvariantCulture, out float r)
                && float.TryParse(color[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float g)
                && float.TryParse(color[2], NumberStyles.Float, CultureInfo.InvariantCulture, out float b))
            {
                tmpro.color = new Color(r, g, b);
            }
        }
        /// <summary>
        /// Only "upper" changes the text; every other value returns it unchanged.
        /// </summary>
        private string SetCase(string text, string fontCase)
        {
            Debug.Log(fontCase);
            string output;
            switch (fontCase)
            {
                case ("upper"):
                    output = text.ToUpper();
                    break;
                default:
                    output = text;
                    break;
            }
            return output;
        }
        /// <summary>
        /// Button listeners are removed before despawning because pooled buttons are reused. If
        /// they were not removed, a later AddListener would stack handlers, and one click would
        /// call Clicked several times.
        /// </summary>
        void ClearItems()
        {
            foreach (var item in items)
            {
                // Buttons are recognised by their instance name, so this depends on the prefab
                // name containing "ButtonTemplate".
                if (item.name.Contains("ButtonTemplate"))
                    item.GetComponentInChildren<Button>().onClick.RemoveAllListeners();
                PoolManager.Pools["livePackPool"].Despawn(item);
            }
            items.Clear();
        }
        public bool HasContent
        {
            get
            {
                return (items.Count > 0);
            }
        }
        public override void Show()
        {
            OnShowStart();

            RectTransform rect = transform as RectTransform;
            rect.sizeDelta = new Vector2(rect.sizeDelta.x, height);
            // Stops any running tween, such as an unfinished Hide, so it cannot fight the opening
            // scale.
            rect.DOKill();
            rect.localScale = new Vector2(0.2f, 0.2f);
            // Grows from 0.2 to 1 over 0.5 seconds, with a slight overshoot from OutBack, and
            // calls OnShowEnd when done.
            rect.DOScale(Vector2.one, 0.5f)
                .SetEase(Ease.OutBack)
                .OnComplete(OnShowEnd);
        }
        protected override void OnShowStart()
        {
            base.OnShowStart();
            // A value of 1 is the top of the scroll view, so each opening starts at the top of the
            // content.
            scrollRect.verticalNormalizedPosition = 1f;
        }
        public override void Hide()
        {
            OnHideStart();

            RectTransform rect = transform as RectTransform;
            // Shrinks to 0.2 over 0.5 seconds; OnHideEnd runs only after the tween completes.
            rect.DOScale(new Vector2(0.2f, 0.2f), 0.5f)
                .SetEase(Ease.InBack)
                .SetDelay(0)
             .OnComplete(OnHideEnd);
        }
        public void AddEvent(Logic.LivePackEvent e)
        {
            ev = e;
        }

        protected override void OnHideEnd()
        {
            // Items are returned to the pool before the callback fires and before the base class
            // finishes hiding.
            ClearItems();
            ev.Invoke();
            base.OnHideEnd();
        }

    }

}
