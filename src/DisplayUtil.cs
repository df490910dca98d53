using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using DriftwoodIsland.Data;
using UnityEngine;
using UnityEngine.UI;
using PriceTag = DriftwoodIsland.Logic.ShopManager.PriceTag;

/// <summary>
/// Text forms of amounts, prices and times for the views.
/// </summary>
public static class DisplayUtil
{
    private const string ICON = "<i><b><sprite name={0}></b></i>";

    /// <summary>
    /// Big amounts shortened: 12500 with one decimal is "12.5k".
    /// </summary>
    public static string Format(float value, int decimals)
    {
        var abs = Mathf.Abs(value);
        var format = "0." + new string('#', Mathf.Max(decimals, 0));
        if (abs >= 1000000f)
        {
            return (value / 1000000f).ToString(format, CultureInfo.InvariantCulture) + "M";
        }
        if (abs >= 10000f)
        {
            return (value / 1000f).ToString(format, CultureInfo.InvariantCulture) + "k";
        }
        return Mathf.RoundToInt(value).ToString(CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// "current/max", either part alone, with a + before a gain when showSign.
    /// </summary>
    public static string ToString(float current, float max, bool showCurrent, bool showMax, bool showSign)
    {
        var text = string.Empty;
        if (showCurrent)
        {
            text = (showSign && current > 0f ? "+" : string.Empty) + Format(current, 1);
        }
        if (showMax)
        {
            text += (showCurrent ? "/" : string.Empty) + Format(max, 1);
        }
        return text;
    }

    /// <summary>
    /// A price: its amount (unsigned unless showSign), then its icon, else the item's name.
    /// </summary>
    public static string ToString(PriceTag priceTag, bool showValue, bool showIcon, bool showSign = false, bool shorten = false, bool space = false)
    {
        var value = showSign ? priceTag.value : Mathf.Abs(priceTag.value);
        var text = string.Empty;
        if (showValue)
        {
            text = (showSign && value > 0f ? "+" : string.Empty) + (shorten ? Format(value, 1) : Mathf.CeilToInt(value).ToString(CultureInfo.InvariantCulture));
        }
        if (showIcon)
        {
            text += space && showValue ? " " : string.Empty;
            text += priceTag.icon != null ? string.Format(ICON, priceTag.icon.name) : Name(priceTag);
        }
        return text;
    }

    /// <summary>
    /// A price in words, for items whose icons are no text sprites: "2x Bat Wing".
    /// </summary>
    public static string ToStringFit(PriceTag priceTag, bool showValue, bool showName, bool showSign = false)
    {
        var text = showValue ? ToString(priceTag, true, false, showSign) + "x" : string.Empty;
        return showName ? (text + " " + Name(priceTag)).Trim() : text;
    }

    private static string Name(PriceTag priceTag)
    {
        var itemModifier = priceTag.mod as ItemModifier;
        return itemModifier != null && itemModifier.Item != null ? DriftwoodIsland.BasicView.Title(itemModifier.Item.DescriptionInfo) : priceTag.text;
    }

    /// <summary>
    /// Time left in its two largest units ("2d 5h", "4m 10s"); noDay counts days as hours, noHours
    /// hours as minutes, and noSeconds leaves seconds out.
    /// </summary>
    public static string ToString(this TimeSpan span, bool noDay = false, bool noHours = false, bool noSeconds = false)
    {
        if (span < TimeSpan.Zero)
        {
            span = TimeSpan.Zero;
        }

        var units = new List<KeyValuePair<long, string>>();
        long rest = (long)span.TotalSeconds;
        if (!noDay)
        {
            units.Add(new KeyValuePair<long, string>(rest / 86400, "d"));
            rest %= 86400;
        }
        if (!noHours)
        {
            units.Add(new KeyValuePair<long, string>(rest / 3600, "h"));
            rest %= 3600;
        }
        units.Add(new KeyValuePair<long, string>(rest / 60, "m"));
        if (!noSeconds)
        {
            units.Add(new KeyValuePair<long, string>(rest % 60, "s"));
        }

        var first = units.FindIndex(x => x.Key > 0);
        if (first < 0)
        {
            first = units.Count - 1;
        }
        var text = units[first].Key + units[first].Value;
        if (first + 1 < units.Count)
        {
            text += " " + units[first + 1].Key + units[first + 1].Value;
        }
        return text;
    }

    /// <summary>
    /// Turns [id] marks of items in a text into their icons.
    /// </summary>
    public static string ReplaceWithIcons(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return text;
        }
        return Regex.Replace(text, @"\[([A-Za-z0-9_]+)\]", match =>
        {
            var item = Collection.GetObject(match.Groups[1].Value) as Item;
            return item != null && item.IconInfo != null ? string.Format(ICON, item.IconInfo.IconId) : match.Value;
        });
    }

    public static void SetNativeSizeFromSprite(Image image, Sprite sprite)
    {
        if (image != null && sprite != null)
        {
            image.rectTransform.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
        }
    }
}
