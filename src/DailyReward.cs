/*
 * Wraps DailyRewardManager for the offer. Load reads the saved reward id and asks the manager
 * whether it can be collected, Claim opens DailyRewardView with Gain as its handler, and Gain
 * marks the reward collected and calls OnComplete once the manager returns an item.
 */
using System;
using DriftwoodIsland.Data;
using UnityEngine;

// ValuePackManager's daily reward, offered in the offer view; the scene's DailyRewardManager keeps
// its state and rules.
public class DailyReward
{
    [Serializable]
    public class RewardState
    {
        /// <summary>
        /// Starts true, so Claim does nothing until Load finds a collectable reward.
        /// </summary>
        public bool isCollected = true;
    }

    public Action OnComplete;
    public RewardState State = new RewardState();

    private DailyRewardManager manager;
    private DailyRewardInfo info = new DailyRewardInfo();
    private int id;

    public void Load(DailyRewardContent content, DailyRewardInfo info, DailyRewardData data)
    {
        this.info = info;
        manager = UnityEngine.Object.FindObjectOfType<DailyRewardManager>();
        // A missing or unparsable setting leaves id at 0.
        int.TryParse(GlobalSettings.GetString("dailyRewardId", null), out id);
        manager.Load();
        State.isCollected = !manager.CanCollect(id);
    }

    // Opens the daily reward dialog for today's reward.
    public void Claim()
    {
        if (State.isCollected)
        {
            return;
        }
        // Clearing before adding leaves Gain as the only handler, so repeated claims do not stack
        // calls.
        DailyRewardView.instance.Reward = null;
        DailyRewardView.instance.Reward += Gain;
        // After a reset the dialog shows day 1 (count 0); otherwise info.Count, so a count of 3
        // shows day 4.
        DailyRewardView.instance.Show(manager.CanReset(id) ? 0 : info.Count, manager.CurrentReward(id), manager.NextReward(id));
    }

    private ItemModifier Gain(DailyRewardType type)
    {
        ItemModifier reward = manager.Gain(type);
        // A null reward leaves the reward uncollected and skips OnComplete.
        if (reward != null)
        {
            State.isCollected = true;
            if (OnComplete != null)
            {
                OnComplete();
            }
        }
        return reward;
    }
}
