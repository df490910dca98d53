/*
 * Tracks a streak of daily reward claims, keyed by an integer day id read from global settings,
 * and offers the reward through a view when the current id can still be claimed. Each settings
 * update reloads the reward content, the saved progress and the id. If the tutorial is off and the
 * location check passes, it shows the view with the current and next rewards. The view's callback
 * runs Gain, which records the id, saves progress and grants the reward. A gap of more than one id
 * since the last claim restarts the streak at the first reward.
 */
using DriftwoodIsland;
using DriftwoodIsland.Data;
using DriftwoodIsland.Logic;
using System;
using System.Linq;
using UnityEngine;

public class DailyRewardManager : MonoBehaviour {
    private const string DAILY_XMAS = "dailyXmas";
    private const string DAILY_REWARD_KEY = "dailyReward";

    private Explore unlockLocation;

    private DailyRewardContent content = new DailyRewardContent();
    private DailyRewardInfo info = new DailyRewardInfo();
    private int dailyId;

    private void Awake() {
        GlobalSettings.OnUpdate.AddListener(Process);
    }

    private void Process() {
        Load();

        if (unlockLocation == null) {
            unlockLocation = Collection.GetObject<Explore>("explore_woods");
        }

        if (Collection.Tutorial.Enabled || unlockLocation.Discover.IsSealed()) {
            return;
        }

        if (!CanCollect(dailyId)) {
            return;
        }

        bool reset = CanReset(dailyId);
        var current = CurrentReward(dailyId);
        var next = NextReward(dailyId);

        // Clearing the delegate before adding Gain stops repeated updates from stacking handlers,
        // so one claim runs Gain only once.
        DailyRewardView.instance.Reward = null;
        DailyRewardView.instance.Reward += Gain;
        DailyRewardView.instance.Show(reset ? 0 : this.info.Count, current, next);
    }

    public void Load() {
        JsonUtility.FromJsonOverwrite(GlobalSettings.GetString("dailyRewardContent", null), content);

        if (Collection.TryGetString(DAILY_REWARD_KEY, out string jsonInfo)) {
            JsonUtility.FromJsonOverwrite(jsonInfo, this.info);
        }

        int count = 0;
        if (LiveEventManager.instance != null && Collection.TryGetInt(DAILY_XMAS, out count)) {
            LiveEventManager.instance.xmasLiveEvent.dailyCounter = count;
        }

        string id = GlobalSettings.GetString("dailyRewardId", null);
        // A missing or non-numeric setting leaves dailyId at 0, because TryParse writes 0 on
        // failure.
        int.TryParse(id, out dailyId);
    }

    private void Save() {
        string json = JsonUtility.ToJson(this.info);
        Collection.TrySetString(DAILY_REWARD_KEY, json);

        if (LiveEventManager.instance != null) {
            Collection.TrySetInt(DAILY_XMAS, LiveEventManager.instance.xmasLiveEvent.dailyCounter);
        }
    }

    public ItemModifier Gain(DailyRewardType type) {
        if (!CanCollect(dailyId)) {
            return null;
        }
        Collect(dailyId);
        Save();

        return this.content.GainReward(type);
    }

    private DailyRewardType Reward(int id, int offset) {
        bool reset = CanReset(id);
        int index = reset ? 0 : this.info.Collected.Count;
        index += offset;
        // Past the end of the content list the last reward repeats: with 7 rewards and 9 claims,
        // index 9 becomes 6.
        index = Mathf.Min(index, content.Count - 1);
        return content.GetReward(index);
    }

    public DailyRewardType CurrentReward(int id) {
        return Reward(id, 0);
    }

    public DailyRewardType NextReward(int id) {
        return Reward(id, 1);
    }

    public bool CanReset(int id) {
        int count = this.info.Collected.Count;
        // For example, a last claimed id of 5 and a current id of 7 gives a gap of 2, so the
        // streak resets, while an id of 6 continues it.
        return count > 0 && id - this.info.Collected[count - 1] > 1;
    }

    public bool CanCollect(int id) {
        int maxId = MaxId();
        // An id below the highest claimed id is refused, so an earlier day cannot be claimed
        // again.
        if (maxId > id) {
            return false;
        }

        return !this.info.Collected.Contains(id);
    }

    public void Collect(int id) {
        if (!CanCollect(id)) {
            return;
        }

        if (CanReset(id)) {
            this.info.Collected.Clear();
            this.info.Count = 0;
        }

        this.info.Collected.Add(id);
        this.info.Count++;

        if (LiveEventManager.instance != null) {
            LiveEventManager.instance.xmasLiveEvent.dailyCounter++;
        }

        // Caps the history at the length of the reward list by dropping the oldest ids, while
        // Count keeps growing.
        while (this.info.Collected.Count > content.Count) {
            this.info.Collected.RemoveAt(0);
        }
    }

    public int MaxId() {
        if (this.info.Collected.Count == 0) {
            return 0;
        }
        else if (this.info.Collected.Count == 1) {
            return this.info.Collected[0];
        }

        return this.info.Collected.Aggregate((i1, i2) => (i1 > i2 ? i1 : i2));
    }

    public int FakeId(int offset = 1) {
        int maxId = MaxId();
        return maxId + offset;
    }
}
