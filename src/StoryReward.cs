using System;
using System.Collections.Generic;

/// <summary> The rewards a hunt of one tier may give. </summary>
[Serializable]
public class StoryReward
{
    public List<StoryRewardItem> Rewards = new List<StoryRewardItem>();
}
