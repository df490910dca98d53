/*
 * Keeps a string map of server settings. ParsePlayfab merges title data into it, saves it as JSON
 * in PlayerPrefs and raises OnUpdate, and Load restores it at the next start. GetValue reads a
 * category's key as an int and falls back to the category's default.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// The settings the server's title data gives (PlayfabConnection hands them over), kept in the
/// PlayerPrefs for the next start. Values read by category fall back to the defaults below.
/// </summary>
public static class GlobalSettings
{
    private const string PREFS_KEY = "globalSettings";

    public enum Category
    {
        VALUE_PACK_DISCOUNT_DURATION,
        VALUE_PACK_DISCOUNT_DELAY,
        VALUE_PACK_REPEAT_CYCLE_DELAY,
        AD_PARADROP_MIN,
        AD_PARADROP_MAX,
        AD_PARADROP_EXP,
        AD_HEAL_TIME,
        RUSH_CONFIRM_THRESHOLD,
        GARDEN_MOVES_COST,
        GARDEN_BOMB_COST
    }

    /// <summary>
    /// Each category's title data key and default; times are in seconds. The paradrop and rush
    /// keys are the ones GameSettings reads too.
    /// </summary>
    private static readonly Dictionary<Category, KeyValuePair<string, int>> values = new Dictionary<Category, KeyValuePair<string, int>>()
    {
        { Category.VALUE_PACK_DISCOUNT_DURATION, new KeyValuePair<string, int>("valuePackDiscountDuration", 86400) },
        { Category.VALUE_PACK_DISCOUNT_DELAY, new KeyValuePair<string, int>("valuePackDiscountDelay", 86400) },
        { Category.VALUE_PACK_REPEAT_CYCLE_DELAY, new KeyValuePair<string, int>("valuePackRepeatCycleDelay", 6 * 86400) },
        { Category.AD_PARADROP_MIN, new KeyValuePair<string, int>("paradropAdRewardMin", 1) },
        { Category.AD_PARADROP_MAX, new KeyValuePair<string, int>("paradropAdRewardMax", 3) },
        { Category.AD_PARADROP_EXP, new KeyValuePair<string, int>("paradropAdRewardExp", 4) },
        { Category.AD_HEAL_TIME, new KeyValuePair<string, int>("adHealTime", 2 * 3600) },
        { Category.RUSH_CONFIRM_THRESHOLD, new KeyValuePair<string, int>("rushConfirmation", 30) },
        { Category.GARDEN_MOVES_COST, new KeyValuePair<string, int>("gardenMovesCost", 10) },
        { Category.GARDEN_BOMB_COST, new KeyValuePair<string, int>("gardenBombCost", 10) },
    };

    private static Dictionary<string, string> data = new Dictionary<string, string>();

    public static UnityEvent OnUpdate = new UnityEvent();

    public static string GetString(string key, string defaultValue = null)
    {
        string value;
        // A null key, a missing key or a stored null value all give defaultValue.
        return key != null && data.TryGetValue(key, out value) && value != null ? value : defaultValue;
    }

    public static int GetValue(Category category)
    {
        // Every one of the ten categories has an entry, so this lookup does not miss for a defined
        // category.
        KeyValuePair<string, int> setting = values[category];
        int value;
        // If "paradropAdRewardMax" holds "5", AD_PARADROP_MAX gives 5; if it holds "five" or is
        // absent, the default 3 is returned.
        return int.TryParse(GetString(setting.Key), out value) ? value : setting.Value;
    }

    public static void Load()
    {
        string json = PlayerPrefs.GetString(PREFS_KEY, null);
        try
        {
            // Empty or missing prefs leave the current map as it is.
            if (!string.IsNullOrEmpty(json))
            {
                // A JSON null becomes an empty map. On a parse failure the exception is logged and
                // the previous map stays.
                data = JsonSerializer.Deserialize<Dictionary<string, string>>(json) ?? new Dictionary<string, string>();
            }
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
        // Listeners are told even when nothing was loaded.
        OnUpdate.Invoke();
    }

    public static void Save()
    {
        PlayerPrefs.SetString(PREFS_KEY, JsonSerializer.Serialize(data));
        PlayerPrefs.Save();
    }

    public static void ParsePlayfab(Dictionary<string, string> titleData)
    {
        if (titleData == null)
        {
            return;
        }
        foreach (KeyValuePair<string, string> pair in titleData)
        {
            // Incoming keys overwrite stored ones one by one; keys that the title data lacks keep
            // their earlier values.
            data[pair.Key] = pair.Value;
        }
        // The merged map is persisted before listeners are notified.
        Save();
        OnUpdate.Invoke();
    }
}
