/*
 * Defines the data that describes live promotional banners and their buttons: a list of banners,
 * each with conditions, localized texts, sprite names and versions, a type and a payload list. The
 * [Serializable] structs form a nested tree, and BannerTextData carries one string per language
 * plus optional styling. LivePack pairs one banner with one button and start values.
 * LivePackSpriteData and LivePackPayLoad are small carriers that LivePackView builds and reads
 * while filling the dialog.
 */
using DriftwoodIsland.Logic;
using System;
using UnityEngine;
namespace DriftwoodIsland
{
    [Serializable]
    public struct LivePackData
    {
        public System.Collections.Generic.List<LivePackBannerData> members;
        public string url;
        public double delay;
    }
    [Serializable]
    public struct LivePackBannerData
    {
        public string id;
        public string priority;
        public double duration;
        public string inYourFace;
        public System.Collections.Generic.List<Condition> conditions;
        public string repeat;
        public System.Collections.Generic.List<BannerTextData> texts;
        public System.Collections.Generic.List<BannerTextData> buttonTexts;
        /// <summary>
        /// Selects how a button click is handled; in the view, only IAP also causes the store price
        /// to be written into the button label.
        /// </summary>
        public LivePackType bannerType;
        public System.Collections.Generic.List<string> payload;
        public System.Collections.Generic.List<string> spriteNames;
        public System.Collections.Generic.List<string> spriteVersions;
        public System.Collections.Generic.List<string> elements;
        public BannerTextData titleTexts;
    }
    [Serializable]
    public struct ButtonData
    {
        public System.Collections.Generic.List<ButtonSingleData> members;
    }
    [Serializable]
    public struct ButtonSingleData
    {
        public System.Collections.Generic.List<Condition> conditions;
        public string spriteName;
        public string id;
        public string priority;
        public string spriteVersion;
        public BannerTextData bubbleTexts;
    }
    [Serializable]
    public struct BannerTextData
    {
        /// <summary>
        /// Styling that LivePackView applies field by field, each one only when it is present.
        /// </summary>
        public BannerTextInfo info;
        /// <summary>
        /// English is the fallback for any language code without its own case, and the view adds
        /// price text to a button only when this field is non-empty.
        /// </summary>
        public string en;
        public string es;
        public string it;
        public string pt;
        public string de;
        public string fr;
        public string ru;
        public string tr;
    }
    [Serializable]
    public struct BannerTextInfo
    {
        public string fontType;
        public string fontCase;
        /// <summary>
        /// Three strings parsed as red, green and blue in the 0 to 1 range, for example "1", "0.5",
        /// "0" for orange; with any other count the colour is left unchanged.
        /// </summary>
        public System.Collections.Generic.List<string> fontColor;
        public string alignment;
    }
    public enum LivePackType
    {
        IAP,
        ITEM,
        BUYSURVIVOR,
        LINK,
        STORY,
        PLAYFABITEM,
        BUYRESOURCES
    }
    [Serializable]
    public struct Condition
    {
        public string conditionType;
        public string id;
    }
    [Serializable]
    public struct LivePack
    {
        public LivePackBannerData banner;
        public ButtonSingleData button;
        public System.DateTime start;
        public string _startStr;
        public string _startNext;
        public double delay;
    }
    public struct ContentReady
    {
        public bool bannerReady;
        public bool buttonReady;
    }
    public struct LivePackSpriteData
    {
        public Sprite sprite;
        public int width;
        public int height;
        public LivePackSpriteData(Sprite sp, int w, int h)
        {
            sprite = sp;
            width = w;
            height = h;
        }

    }
    public struct LivePackPayLoad
    {
        public LivePackType lpType;
        /// <summary>
        /// For IAP buttons, payload[0] is the store SKU used to look up the price.
        /// </summary>
        public System.Collections.Generic.List<string> payload;
        public LivePackPayLoad(LivePackType _lpType, System.Collections.Generic.List<string> _payload)
        {
            lpType = _lpType;
            payload = _payload;
        }
    }
}
