using System;
using UnityEngine;

namespace TinkerIsland.Game.Garden
{
    /// <summary>
    /// The garden's tuning from the title data ("gardenSettings", "gardenWinterSettings" JSON); what
    /// is not given keeps these values.
    /// </summary>
    [Serializable]
    public class GardenSettings
    {
        public int levels = 10;
        public int moves = 20;

        public static GardenSettings ParseJson(string json)
        {
            GardenSettings settings = new GardenSettings();
            if (!string.IsNullOrEmpty(json)) JsonUtility.FromJsonOverwrite(json, settings);
            return settings;
        }
    }
}
