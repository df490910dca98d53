/*
 * Holds the list of value pack tests, each naming candidate packs with chance weights, and
 * supplies a default holding one test.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ValuePackTestSettings {
    public List<ValuePackTestItem> Tests = new List<ValuePackTestItem>();
    public static ValuePackTestSettings DefaultSettings {
        // Builds a new instance on every access, so callers can change the result without
        // affecting later defaults.
        get {
            var settings = new ValuePackTestSettings();
            var item = new ValuePackTestItem();
            item.name = "vpTestTwo";
            item.defaultPack = "bp";
            item.selectedPack = null;
            item.packs = new List<string> { "bp", "bp_weak" };
            // Chances pair with packs by index.
            item.chances = new List<int> { 100, 100 };
            settings.Tests.Add(item);

            return settings;
        }
    }
}
[System.Serializable]
public class ValuePackTestItem {
    public string name;
    public string selectedPack;
    public string defaultPack;
    public List<string> packs = new List<string>();
    public List<int> chances = new List<int>();
}
