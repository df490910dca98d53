using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

using DriftwoodIsland;
using DriftwoodIsland.Data;
using DriftwoodIsland.Logic;

/// <summary>
/// The hunts at the hunt explore: after a cooldown a hunt is on for a while with an enemy of the hunt's
/// level; work at the explore then plays the hunt story, whose fight (its enemy left open) is against
/// that enemy. A huntEnd choice gives its reward, counts the kill and raises the level; a new hunt waits.
/// </summary>
public class HuntManager : MonoBehaviour
{
    const string SAVE_KEY = "hunt";

    public static HuntManager instance;
    public HuntSettings settings = new HuntSettings();
    [SerializeField] string storyId = "story_hunt";

    HuntData data;
    HuntExplore explore;

    void Awake()
    {
        instance = this;
        StoryManager.onChoice.AddListener(OnChoice);
        Game.OnGameChanged.AddListener(OnGameChanged);
    }

    void OnGameChanged(bool changed)
    {
        data = null;
        explore = null;
    }

    void Update()
    {
        if (!Game.IsReady || Game.IsSaving || Collection.GameData == null) return;
        if (data == null && !Load()) return;

        HuntState state = GetState();
        if (state.Type == HuntStateType.Active && !data.IsComplete) Open();
        else if (state.Type == HuntStateType.Over || (state.Type == HuntStateType.Active && data.IsComplete)) Next();
    }

    public static HuntState GetState()
    {
        if (instance == null || instance.data == null) return HuntState.Offline;
        HuntData data = instance.data;
        return HuntState.Create(data, instance.settings, Hourglass.ProjectedNow, data.HuntStart, data.HuntEnd, instance.settings.HuntCooldown, instance.settings.HuntDuration);
    }

    /// <summary> The hunt explore while a hunt is on there, else null. </summary>
    public static Explore GetCurrentHunt()
    {
        if (instance == null || instance.data == null || instance.data.IsComplete) return null;
        return GetState().Type == HuntStateType.Active ? instance.explore : null;
    }

    public static void AddMonsterKills(string id, int amount)
    {
        if (instance == null || instance.data == null) return;
        EnemySpawn enemy = instance.settings.AllEnemies.Find(x => x.Id == id);
        if (enemy.Id == null) return;

        List<int> kills = instance.data.KillCount;
        while (kills.Count <= enemy.Uid) kills.Add(0);
        kills[enemy.Uid] += amount;
        instance.Save();
    }

    bool Load()
    {
        List<HuntExplore> hunts = Collection.GetGroup<HuntExplore>("explore", true);
        explore = hunts != null && hunts.Count > 0 ? hunts[0] : null;
        if (explore == null || explore.IsLocked() || settings.AllEnemies.Count == 0) return false;

        string json;
        if (Collection.TryGetString(SAVE_KEY, out json) && !string.IsNullOrEmpty(json))
        {
            data = JsonUtility.FromJson<HuntData>(json);
            data.HuntStart = Parse(data._huntStart);
            data.HuntEnd = Parse(data._huntEnd);
            data.HuntCurrent = Parse(data._huntCurrent);
        }
        else
        {
            data = new HuntData();
            Schedule();
        }
        return true;
    }

    public void Save()
    {
        if (data == null) return;
        data._huntStart = data.HuntStart.ToString("o", CultureInfo.InvariantCulture);
        data._huntEnd = data.HuntEnd.ToString("o", CultureInfo.InvariantCulture);
        data._huntCurrent = data.HuntCurrent.ToString("o", CultureInfo.InvariantCulture);
        Collection.TrySetString(SAVE_KEY, JsonUtility.ToJson(data));
    }

    static DateTime Parse(string text)
    {
        DateTime time;
        return DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out time) ? time : DateTime.MinValue;
    }

    /// <summary> The next hunt starts after the cooldown, with an enemy of the hunt's level. </summary>
    void Schedule()
    {
        data.HuntStart = Hourglass.ProjectedNow + settings.HuntCooldown;
        data.HuntEnd = data.HuntStart + settings.HuntDuration;
        data.Enemy = settings.RandomEnemy(data.Level);
        data.IsComplete = false;
        data.TriedToFight = false;
        Save();
    }

    /// <summary> While the hunt is on, work at the hunt explore plays the hunt story. </summary>
    void Open()
    {
        if (explore.HasStories()) return;

        if (explore.PlaceStory(storyId)) Game.ExploreView.Refresh();
    }

    void Next()
    {
        explore.RemoveStory(storyId);
        Collection.RemoveStory(storyId);
        Schedule();
        Game.ExploreView.Refresh();
    }

    void OnChoice(StoryChoice choice)
    {
        if (data == null || !choice.HasFlag(ChoiceType.HuntEnd)) return;

        object payload = choice.GetContent("huntPayload");
        if (payload is StoryRewardItem) Reward((StoryRewardItem)payload);

        data.TriedToFight = true;
        data.IsComplete = true;
        data.Level = Mathf.Min(data.Level + 1, settings.ScalingLevelCap);
        AddMonsterKills(data.Enemy.Id, 1);
    }

    void Reward(StoryRewardItem reward)
    {
        if (UnityEngine.Random.Range(0, 100) >= reward.Chance) return;

        string id = reward.Id;
        switch (reward.Type)
        {
            case HuntRewardType.Essence: id = "resource_essence"; break;
            case HuntRewardType.Gem: id = "resource_gem"; break;
            case HuntRewardType.Pearl: BuffHelper.GeneratePearls(reward.Amount); return;
            case HuntRewardType.Potion: BuffHelper.GeneratePotions(reward.Amount); return;
        }
        Gain.Parse(string.Format("<gain><itemModifier id=\"{0}\" current=\"{1}\"/></gain>", id, reward.Amount));
    }
}
