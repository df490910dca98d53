using System.Collections.Generic;
using UnityEngine;

using DriftwoodIsland;
using DriftwoodIsland.Data;
using DriftwoodIsland.Logic;

/// <summary>
/// The temple's explores open one after another; the explore map reveals each newly unlocked one in
/// turn (PlayNext). How many were revealed is kept on the device.
/// </summary>
public class TempleManager : MonoBehaviour
{
    const string SAVE_KEY = "temple_revealed";

    public static TempleManager instance;
    public List<string> explores = new List<string>() { "explore_temple_1", "explore_temple_2", "explore_temple_3" };

    int revealed;

    void Awake()
    {
        instance = this;
        revealed = PlayerPrefs.GetInt(SAVE_KEY, 0);
    }

    /// <summary> The first temple explore is open. </summary>
    public bool IsInitialized { get { return Unlocked() > 0; } }

    /// <summary> A temple explore opened that the map has not revealed yet. </summary>
    public bool MarkedForNew { get { return Unlocked() > revealed; } }

    int Unlocked()
    {
        if (Collection.GameData == null) return 0;
        int count = 0;
        foreach (string id in explores)
        {
            Explore explore = Collection.GetObject<Explore>(id);
            if (explore == null || explore.IsLocked()) break;
            count++;
        }
        return count;
    }

    /// <summary> Reveals the next opened temple explore on the map. </summary>
    public void PlayNext()
    {
        if (!MarkedForNew) return;

        Explore explore = Collection.GetObject<Explore>(explores[revealed]);
        revealed++;
        Save();

        ExploreView view = Game.ExploreView.Get(explore);
        if (view != null) view.PlayShowNewAnimation();
    }

    public void Save()
    {
        PlayerPrefs.SetInt(SAVE_KEY, revealed);
    }

    public void DeleteSave()
    {
        PlayerPrefs.DeleteKey(SAVE_KEY);
    }

    /// <summary> Starts over from the save after the game's data was replaced. </summary>
    public void RestartOnForce()
    {
        revealed = PlayerPrefs.GetInt(SAVE_KEY, 0);
    }
}
