/*
 * Holds tunable sock reward numbers and the rolls built on them. Normal sock rewards are scaled by
 * UpgradeFactor raised to the number of upgrade shop items whose employee is no longer sealed; for
 * hunts, paradrops and flying farts this is also multiplied by NormalFactor. Golden socks use
 * GoldenFactor. Card packs use the upgrade factor alone for normal socks and 1 for golden ones.
 * The upgrade count is recomputed from ShopManager and the collection on every call that needs it.
 * Card pack rewards and range summaries are returned golden first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OblaVan.Data;
using OblaVan.Logic;
using UnityEngine;

[Serializable]
public class XmasRewards
{
    /// <summary>
    /// Multiplier applied once per counted upgrade; see CalculateUpgradeFactor.
    /// </summary>
    [Header("Factors")] public double UpgradeFactor = 1.3;
    public int NormalFactor = 1;
    public int GoldenFactor = 1;

    public int CardPackPrice = 290;

    [Header("Flying Fart")]
    public StoryRangedRewardItem FlyingFart = new StoryRangedRewardItem
    {
        Type = StoryRewardType.NormalSock, Min = 2, Max = 5, Chance = 100
    };

    [Header("Paradrop")]
    public StoryRangedRewardItem Paradrop = new StoryRangedRewardItem
    {
        Type = StoryRewardType.NormalSock, Min = 2, Max = 5, Chance = 100
    };

    [Header("Hunt")]
    public List<StoryRangedRewardItem> Hunt = new List<StoryRangedRewardItem>
    {
        new StoryRangedRewardItem {Type = StoryRewardType.NormalSock, Min = 5, Max = 10, Chance = 50},
        new StoryRangedRewardItem {Type = StoryRewardType.NormalSock, Min = 5, Max = 15, Chance = 50},
        new StoryRangedRewardItem {Type = StoryRewardType.NormalSock, Min = 5, Max = 20, Chance = 50},

        new StoryRangedRewardItem {Type = StoryRewardType.GoldenSock, Min = 1, Max = 1, Chance = 1},
        new StoryRangedRewardItem {Type = StoryRewardType.GoldenSock, Min = 1, Max = 1, Chance = 1},
        new StoryRangedRewardItem {Type = StoryRewardType.GoldenSock, Min = 1, Max = 1, Chance = 3}
    };

    /// <summary>
    /// Indexed by day through GetDailyReward, which clamps out-of-range days to the ends of the
    /// list.
    /// </summary>
    [Header("Daily Reward")]
    public List<int> DailyRewards = new List<int>
        {2, 3, 3, 5, 9, 6, 5, 2, 4, 7, 3, 7, 3, 2, 6, 8, 3, 5, 7, 4, 6, 6, 4, 6, 7, 5, 4, 6, 7, 5, 4};

    [Header("Card Pack")]
    public SockCardPack CardPack =
        new SockCardPack
        {
            SelectionFirst = {
                new StoryRangedRewardItem {Type = StoryRewardType.NormalSock, Min = 50, Max = 150, Chance = 100},
                new StoryRangedRewardItem {Type = StoryRewardType.GoldenSock, Min = 3, Max = 7, Chance = 50},
            },
            SelectionSecond = {
                new StoryRangedRewardItem {Type = StoryRewardType.NormalSock, Min = 400, Max = 600, Chance = 50},
                new StoryRangedRewardItem {Type = StoryRewardType.GoldenSock, Min = 1, Max = 2, Chance = 50},
            }
        }
        ;

    public int GetNumberOfUpgrades()
    {
        try
        {
            // Counts the upgrade shop items whose gained Person is not sealed.
            var employeesUpgrades = ShopManager.instance.ShopItems.FindAll(x => x.Type == ShopItemType.Upgrade);

            var count = 0;
            employeesUpgrades.ForEach(x =>
            {
                var costGain = ShopManager.instance.Get(x);
                var employee = Collection.GetObject<Person>(costGain.gainId);
                if (!employee.IsSealed())
                    count++;
            });
            return count;
        }
        catch (Exception ex)
        {
            // Any failure in the lookup is logged and treated as one upgrade.
            Debug.LogException(ex);
            return 1;
        }
    }

    public string GetSockPercentText(int numUpgrades)
    {
        var upgradesFactor = CalculateUpgradeFactor(UpgradeFactor, numUpgrades);

        // Turns the multiplier into a floored percent bonus: with no upgrades the factor is 1 and
        // the text is "+0%".
        var ratio = Mathf.FloorToInt((float)upgradesFactor * 100f - 100f);
        var ratioText = string.Format("+{0}%", ratio);
        return ratioText;
    }

    private double CalculateUpgradeFactor(double factor, int numUpgrades)
    {
        // Computed in float precision as factor to the power numUpgrades; zero upgrades give 1 for
        // any factor.
        var result = Mathf.Pow((float)factor, numUpgrades);
        return result;
    }

    public List<StoryRewardItem> GetHunt()
    {
        var rewards = new List<StoryRewardItem>();

        var factor = 1.0;
        // Each Hunt entry of a normal or golden type yields one reward item, and other types are
        // skipped; the six default entries give six items.
        foreach (var range in Hunt)
            switch (range.Type)
            {
                case StoryRewardType.NormalSock:

                    // GetNumberOfUpgrades reruns for every normal entry, walking the shop items
                    // again each time.
                    factor = NormalFactor * CalculateUpgradeFactor(UpgradeFactor, GetNumberOfUpgrades());
                    rewards.Add(range.Get(factor));
                    break;

                case StoryRewardType.GoldenSock:

                    factor = GoldenFactor;
                    rewards.Add(range.Get(factor));

                    break;
            }


        return rewards;
    }

    public StoryRewardItem GetParadrop()
    {
        var factor = 1.0;

        factor = NormalFactor * CalculateUpgradeFactor(UpgradeFactor, GetNumberOfUpgrades());

        var reward = Paradrop.Get(factor);

        return reward;
    }

    public StoryRewardItem GetFlyingFart()
    {
        var factor = 1.0;

        factor = NormalFactor * CalculateUpgradeFactor(UpgradeFactor, GetNumberOfUpgrades());

        var reward = FlyingFart.Get(factor);

        return reward;
    }

    public StoryRewardItem GetDailyReward(int day)
    {
        var value = 1;
        // Negative days read the first entry and days past the end read the last; with the default
        // 31 entries, day 40 reads index 30.
        var index = Mathf.Clamp(day, 0, DailyRewards.Count - 1);
        value = DailyRewards[index];

        // Daily rewards from this method are golden socks with a chance of 100 and no factor
        // applied.
        var reward = new StoryRewardItem {Amount = value, Type = StoryRewardType.GoldenSock, Chance = 100};
        return reward;
    }

    public float GetStoryRewardNormalFactor()
    {
        // The same multiplier that GetParadrop and GetFlyingFart pass to Get, returned as a float.
        var factor = NormalFactor * (float)CalculateUpgradeFactor(UpgradeFactor, GetNumberOfUpgrades());
        return factor;
    }

    public float GetStoryRewardGoldFactor()
    {
        var factor = GoldenFactor;
        return factor;
    }

    public List<StoryRewardItem> GetCardPack()
    {
        var range = new List<List<StoryRangedRewardItem>>
            {CardPack.SelectionFirst, CardPack.SelectionSecond};
        // Random.Range with integer bounds excludes the upper bound, so each of the two selections
        // is picked with equal odds.
        var selected = UnityEngine.Random.Range(0, range.Count);

        var cardpack = range[selected];

        var rewards = new List<StoryRewardItem>();

        var factor = 1.0;
        foreach (var range2 in cardpack)
            switch (range2.Type)
            {
                case StoryRewardType.NormalSock:

                    // Card pack normal socks use the upgrade factor without NormalFactor.
                    factor = 1.0 * CalculateUpgradeFactor(UpgradeFactor, GetNumberOfUpgrades());
                    rewards.Add(range2.Get(factor));

                    break;

                case StoryRewardType.GoldenSock:

                    factor = 1;
                    rewards.Add(range2.Get(factor));

                    break;
            }


        // OrderBy is stable, so golden items come first and entries keep their order within each
        // type.
        rewards = rewards.OrderBy(x =>
        {
            if (x.Type == StoryRewardType.GoldenSock)
                return 0;

            if (x.Type == StoryRewardType.NormalSock)
                return 1;

            return 0;
        }).ToList();


        return rewards;
    }

    /// <summary>
    /// Summarises both selections into one range per sock type for display.
    /// </summary>
    public List<StoryRangedRewardItem> GetCardPackRanges()
    {
        var sockCardPack = new List<StoryRangedRewardItem>();
        sockCardPack.AddRange(CardPack.SelectionFirst);
        sockCardPack.AddRange(CardPack.SelectionSecond);


        var storyRewardTypes = new List<StoryRewardType>();
        storyRewardTypes.Add(StoryRewardType.NormalSock);
        storyRewardTypes.Add(StoryRewardType.GoldenSock);

        var sockRange = new List<StoryRangedRewardItem>();
        foreach (var type in storyRewardTypes)
        {
            // The start values are sentinels: the first matching entry replaces both, and a type
            // with no entries keeps them unchanged.
            var item = new StoryRangedRewardItem {Type = type, Max = 0, Min = 10000000};
            foreach (var reward in sockCardPack)
            {
                if (type != reward.Type)
                    continue;

                var min = 0.0;
                var Max = 0.0;

                var factor = 0.0;
                switch (reward.Type)
                {
                    case StoryRewardType.NormalSock:
                        factor = CalculateUpgradeFactor(UpgradeFactor, GetNumberOfUpgrades());
                        break;

                    case StoryRewardType.GoldenSock:
                        factor = 1;
                        break;
                }

                min = factor * reward.Min;
                Max = factor * reward.Max;
                // Scaled bounds are truncated to int before comparing. With the default packs and
                // no upgrades, normal socks span 50 to 600 and golden socks 1 to 7.
                item.Min = Mathf.Min(item.Min, (int)min);
                item.Max = Mathf.Max(item.Max, (int)Max);
            }

            sockRange.Add(item);
        }

        sockRange = sockRange.OrderBy(x =>
        {
            if (x.Type == StoryRewardType.GoldenSock)
                return 0;

            if (x.Type == StoryRewardType.NormalSock)
                return 1;

            return 0;
        }).ToList();

        return sockRange;
    }
}

[Serializable]
public class SockCardPack
{
    /// <summary>
    /// GetCardPack picks one of these two lists whole, while GetCardPackRanges merges them.
    /// </summary>
    public List<StoryRangedRewardItem> SelectionFirst = new List<StoryRangedRewardItem>();
    public List<StoryRangedRewardItem> SelectionSecond = new List<StoryRangedRewardItem>();
}
