/*
 * Holds what a purchase lacks and prints it as newline-separated text, in which only the id, the
 * two flags, the costs and the sum appear.
 */
using DriftwoodIsland.Data;
using System;
using System.Collections.Generic;

public struct MissingInfo
{
    public List<ItemModifier> cost;
    public List<ItemModifier> prices;
    public ItemModifier sum;
    public bool canBuy;
    public bool buyGems;
    public Action callback;
    public string id;

    public override string ToString()
    {
        string info = string.Empty;
        // With no cost list the result stays empty, even when id or flags are set.
        if (cost != null)
        {
            info += string.Format("id: {0}\n", id);
            info += string.Format("can buy: {0}\n", canBuy);
            info += string.Format("buy gems: {0}\n", buyGems);
            info += "costs\n";
            foreach (var c in cost)
            {
                info += string.Format("\tcost of {0}: {1}\n", c.Item.Id, c.Current);
            }
            // The sum line is left out when no sum is set.
            if (sum != null)
                info += string.Format("sum: {0}: {1}\n", sum.Item.Id, sum.Current);
        }
        return info;
    }
}
