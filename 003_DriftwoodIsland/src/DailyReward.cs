using System;
using System.Linq;
using DriftwoodIsland;
using DriftwoodIsland.Data;
using UnityEngine;

/// <summary>
/// ValuePackManager's daily reward, offered in the offer view. It keeps the same "dailyReward"
/// state by the same rules as DailyRewardManager's daily popup (one claim a day id, the streak
/// starts over after a missed day), and rereads it before a claim, so that a day's reward is
/// claimed once whichever of the two claims it.
/// </summary>
public class DailyReward
{
    private const string DAILY_REWARD_KEY = "dailyReward";

    [Serializable]
    public class RewardState
    {
        public bool isCollected = true;
        public int count;
        public DailyRewardType current;
        public DailyRewardType next;
    }

    public Action OnComplete;
    public RewardState State = new RewardState();

    private DailyRewardContent content = new DailyRewardContent();
    private DailyRewardInfo info = new DailyRewardInfo();
    private DailyRewardData data = new DailyRewardData();
    private int id;

    public DailyRewardData Data { get { return data; } }

    public void Load(DailyRewardContent content, DailyRewardInfo info, DailyRewardData data)
    {
        this.content = content;
        this.info = info;
        this.data = data;
        int.TryParse(GlobalSettings.GetString("dailyRewardId", null), out id);

        var reset = CanReset();
        var collected = reset ? 0 : info.Collected.Count;
        State.isCollected = !CanCollect();
        State.count = reset ? 0 : info.Count;
        State.current = content.GetReward(Mathf.Min(collected, content.Count - 1));
        State.next = content.GetReward(Mathf.Min(collected + 1, content.Count - 1));
    }

    /// <summary>
    /// Opens the daily reward dialog for today's reward.
    /// </summary>
    public void Claim()
    {
        if (State.isCollected)
        {
            return;
        }
        DailyRewardView.instance.Reward = null;
        DailyRewardView.instance.Reward += Gain;
        DailyRewardView.instance.Show(State.count, State.current, State.next);
    }

    private ItemModifier Gain(DailyRewardType type)
    {
        string json;
        if (Collection.TryGetString(DAILY_REWARD_KEY, out json))
        {
            JsonUtility.FromJsonOverwrite(json, info);
        }
        if (!CanCollect())
        {
            return null;
        }

        if (CanReset())
        {
            info.Collected.Clear();
            info.Count = 0;
        }
        info.Collected.Add(id);
        info.Count++;
        while (info.Collected.Count > content.Count)
        {
            info.Collected.RemoveAt(0);
        }
        Collection.TrySetString(DAILY_REWARD_KEY, JsonUtility.ToJson(info));
        if (LiveEventManager.instance != null)
        {
            LiveEventManager.instance.xmasLiveEvent.dailyCounter++;
            Collection.TrySetInt("dailyXmas", LiveEventManager.instance.xmasLiveEvent.dailyCounter);
        }

        State.isCollected = true;
        if (OnComplete != null)
        {
            OnComplete();
        }
        return content.GainReward(type);
    }

    private bool CanReset()
    {
        int count = info.Collected.Count;
        return count > 0 && id - info.Collected[count - 1] > 1;
    }

    private bool CanCollect()
    {
        return (info.Collected.Count == 0 || info.Collected.Max() <= id) && !info.Collected.Contains(id);
    }
}
