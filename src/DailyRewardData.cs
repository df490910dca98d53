/*
 * Holds serializable daily-reward settings and picks a reward from them. DailyRewardContent turns
 * a day index into a reward type through the digits of Order. GainReward then uses that type to
 * pick a DailyRewardSet, whose Random does a weighted roll and builds an ItemModifier through
 * GetResource.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DriftwoodIsland.Data;
using DriftwoodIsland.Logic;
using UnityEngine;

[Serializable]
public class DailyRewardData {
    public int timestamp;
    public double start;
}
[Serializable]
public class DailyRewardItem {
    public int Chance;
    public int Amount;
}
[Serializable]
public class DailyRewardSet {
    public DailyRewardItem Resource = new DailyRewardItem();
    public DailyRewardItem Gem = new DailyRewardItem();
    public DailyRewardItem Essence = new DailyRewardItem();

    /// <summary>
    /// Weighted roll over the three chances. For example, chances 50, 30 and 20 give a total of
    /// 100: rolls 0-49 pick Resource, 50-79 pick Gem, and 80-99 pick Essence, or Resource again
    /// when the world doesn't use essence.
    /// </summary>
    public ItemModifier Random() {
        var total = Resource.Chance + Gem.Chance + Essence.Chance;
        var roll = UnityEngine.Random.Range(0, total);
        if (roll < Resource.Chance) {
            return GetResource(Resource);
        }
        if (Resource.Chance <= roll && roll < (Resource.Chance + Gem.Chance)) {
            return GetResource(Gem, "resource_gem");
        }
        if (Collection.World.UseEssence) {
            return GetResource(Essence, "resource_essence");
        }
        return GetResource(Resource);
    }

    private ItemModifier GetResource(DailyRewardItem item, string id = null) {
        var itemModifier = new ItemModifier();
        Resource resource = null;
        if (id == null) {
            resource = BuffHelper.GetRandomResource();
            itemModifier.Item = resource;
            // Without an id, Amount is a percentage of the random resource's maximum, scaled by
            // its shop weight. For example, a max of 200, an Amount of 10 and a weight of 1 give
            // 20.
            itemModifier.Current = itemModifier.Item.Amount.Max * item.Amount / 100f * ShopManager.instance.GetResourceWeight(resource);
        } else {
            resource = Collection.GetObject<Resource>(id);
            itemModifier.Item = resource;
            // With an id, Amount is used as a flat quantity.
            itemModifier.Current = item.Amount;
        }
        return itemModifier;
    }
}
[Serializable]
public class DailyRewardContent {
    public string Order = "0011111122";
    public List<DailyRewardSet> Rewards = new List<DailyRewardSet>();

    private int _count = -1;
    public int Count {
        get {
            // Worked out once from Order's length and cached, so later changes to Order don't
            // change Count.
            if (_count < 0) {
                _count = Order.Count();
            }
            return _count;
        }
    }

    public DailyRewardType GetReward(int rewardIndex) {
        // Days past the end reuse the last digit; for example, index 15 with the default Order
        // clamps to 9 and reads '2'.
        rewardIndex = Mathf.Min(rewardIndex, Count - 1);
        var rewardType = 0;
        if (!int.TryParse(Order[rewardIndex].ToString(), out rewardType)) {
            // Non-digit characters in Order fall back to type 0.
            rewardType = 0;
        }
        return (DailyRewardType)rewardType;
    }

    public ItemModifier GainReward(DailyRewardType type) {
        if(Rewards != null && Rewards.Count > 0) {
            // Rewards is indexed by the type's numeric value, so its order has to follow the
            // digits used in Order.
            var reward = Rewards[(int)type];
            return reward.Random();
        }

        return null;
    }
}
[Serializable]
public class DailyRewardInfo {
    public int Count;
    public List<int> Collected = new List<int>();
}
