/*
 * Serializable container for the list of items a hunt can reward.
 */
using System.Collections.Generic;

[System.Serializable]
public struct HuntReward
{
    public List<HuntRewardItem> Rewards;
}
