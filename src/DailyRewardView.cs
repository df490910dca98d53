/*
 * Shows the daily reward dialog and, on claim, gives the item that Reward returns for the current
 * type. DailyReward.Claim sets Reward and calls Show; OnClaimClick calls Reward once, clears it,
 * then applies the item, shows a toast and goes back.
 */
using System;
using DriftwoodIsland;
using DriftwoodIsland.Data;
using DriftwoodIsland.Logic;
using TMPro;
using UnityEngine;

/// <summary>
/// The daily reward dialog: the day of the streak and today's and tomorrow's reward sets. Claiming
/// asks Reward for today's item and gives it.
/// </summary>
public class DailyRewardView : DialogView
{
    public static DailyRewardView instance;

    [SerializeField]
    private TextMeshProUGUI dayText;
    [SerializeField]
    private TextMeshProUGUI currentText;
    [SerializeField]
    private TextMeshProUGUI nextText;

    /// <summary>
    /// Cleared after each claim, so a second click without a new Show gives nothing.
    /// </summary>
    public Func<DailyRewardType, ItemModifier> Reward;

    private DailyRewardType current;

    protected override void Awake()
    {
        base.Awake();
        instance = this;
    }

    public void Show(int count, DailyRewardType current, DailyRewardType next)
    {
        this.current = current;
        // count is zero-based: 0 shows as day 1.
        dayText.text = (count + 1).ToString();
        currentText.text = current.ToString();
        nextText.text = next.ToString();
        Show();
    }

    public void OnClaimClick()
    {
        var reward = Reward != null ? Reward(current) : null;
        Reward = null;
        if (reward != null && reward.Item != null)
        {
            reward.Item.Change(reward.Add(), ResourceChangeType.Gain, "Daily Reward");
            // A locked item is unlocked once it has been gained.
            if (reward.Item.IsLocked())
            {
                reward.Item.Unlock();
            }
            ToastView.AddToastMessage(string.Format("+{0}<sprite name={1}>", DisplayUtil.Format(reward.Current, 1), reward.Item.IconInfo.IconId), 2.5f);
            AudioController.Play("reward_collect");
            Game.ResourcesView.Refresh();
        }
        // Runs whether or not a reward came; DialogView's navigation listener then hides the open
        // dialog.
        Game.Navigation.Back(gameObject);
    }
}
