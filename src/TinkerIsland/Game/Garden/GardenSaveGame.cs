using System;
using UnityEngine;

namespace TinkerIsland.Game.Garden
{
    /// <summary>
    /// A garden's progress as the game keeps it (Collection.SaveGardenData, a story garden's save): the
    /// level group (a story garden's levels id; none for the island's garden) and the level reached.
    /// </summary>
    [Serializable]
    public class GardenSaveGame
    {
        public string groupId;
        public int levelId;
        public int specialFiveMoves;
        public int specialBombCount;

        public string ToJson()
        {
            return JsonUtility.ToJson(this);
        }

        public static GardenSaveGame FromJson(string json)
        {
            if (string.IsNullOrEmpty(json)) return null;
            return JsonUtility.FromJson<GardenSaveGame>(json);
        }
    }
}
