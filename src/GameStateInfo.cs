using System;
using UnityEngine;

// The cloud saves' bookkeeping in the player's data: the current save slot, how many slots are
// used, whether the recovery save must be loaded, and the save counter of the last save.
[Serializable]
public class GameStateInfo
{
    public int current;
    public int used;
    public bool forceRecovery;
    public int increment;

    [NonSerialized]
    public bool isLoaded;

    public static string Serialize(GameStateInfo info)
    {
        return JsonUtility.ToJson(info);
    }

    public static GameStateInfo Deserialize(string data)
    {
        return JsonUtility.FromJson<GameStateInfo>(data);
    }
}
