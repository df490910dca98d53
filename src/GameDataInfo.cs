using System;
using UnityEngine;

// A save game as PlayfabConnection stores it in the player's data: the encoded game data.
[Serializable]
public class GameDataInfo
{
    public string gameData;

    public static string Serialize(GameDataInfo info)
    {
        return JsonUtility.ToJson(info);
    }

    // Reads a stored GameDataInfo, or wraps the raw string that SaveLoad.Encode gives.
    public static GameDataInfo Deserialize(string data)
    {
        if (data != null && data.TrimStart().StartsWith("{"))
        {
            return JsonUtility.FromJson<GameDataInfo>(data);
        }
        return new GameDataInfo { gameData = data };
    }
}
