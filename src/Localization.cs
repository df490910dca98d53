using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using OblaVan.Data;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// The game's texts by id. A language's table is a Translation (language code and a map of id to
/// text) stored as JSON in lang_{code}: an update that LocalizationManager downloaded to the
/// cache folder, else the one shipped in Resources. The map's "version" and "revision" entries
/// name the table's version. An id with no text shows as its id.
/// </summary>
public static class Localization
{
    private const string LANGUAGE_KEY = "language";
    private const string DEFAULT_CODE = "en";

    public static UnityEvent OnUpdate = new UnityEvent();

    /// <summary>
    /// The languages the game ships, by code.
    /// </summary>
    public static Dictionary<string, string> languages = new Dictionary<string, string>()
    {
        { "en", "English" },
        { "ja", "日本語" },
    };

    /// <summary>
    /// Languages whose script the title fonts lack: their texts use a replacement font.
    /// </summary>
    public static List<string> Replacables = new List<string>() { "ja", "ko", "zh" };

    public static string currentCode = DEFAULT_CODE;
    public static string versionData = string.Empty;
    public static int revision;

    private static Dictionary<string, string> texts;

    public static string currentVersion
    {
        get { return versionData; }
    }

    public static void Init()
    {
        SetLanguage(PlayerPrefs.GetString(LANGUAGE_KEY, DEFAULT_CODE), false);
    }

    /// <summary>
    /// Switches to a language; reload reads its table again (after an update).
    /// </summary>
    public static void SetLanguage(string code, bool reload)
    {
        if (string.IsNullOrEmpty(code) || !languages.ContainsKey(code))
        {
            code = DEFAULT_CODE;
        }
        bool changed = reload || texts == null || code != currentCode;
        currentCode = code;
        PlayerPrefs.SetString(LANGUAGE_KEY, code);
        if (changed)
        {
            Load();
            OnUpdate.Invoke();
        }
    }

    public static string Get(int id)
    {
        return Get(id.ToString());
    }

    public static string Get(string key)
    {
        if (texts == null)
        {
            Load();
        }
        string text;
        return key != null && texts.TryGetValue(key, out text) ? text : key;
    }

    private static void Load()
    {
        string name = "lang_" + currentCode;
        string json = null;
        string update = Path.Combine(Application.temporaryCachePath, name + ".bytes");
        try
        {
            if (File.Exists(update))
            {
                json = File.ReadAllText(update);
            }
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
        if (json == null)
        {
            TextAsset asset = Resources.Load<TextAsset>(name);
            json = asset != null ? asset.text : null;
        }

        Translation translation = null;
        try
        {
            translation = string.IsNullOrEmpty(json) ? null : JsonSerializer.Deserialize<Translation>(json);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
        texts = translation != null && translation.Data != null ? translation.Data : new Dictionary<string, string>();

        string value;
        int number;
        versionData = texts.TryGetValue("version", out value) ? value : string.Empty;
        revision = texts.TryGetValue("revision", out value) && int.TryParse(value, out number) ? number : 0;
    }
}
