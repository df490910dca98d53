using DriftwoodIsland;
using DriftwoodIsland.Data;
using UnityEngine;

/// <summary>
/// The consumables that offers and gifts give, made by BuffTemplates: potions that heal like its
/// potions (80% of the average max energy) and pearls, each a new pearl level to build.
/// </summary>
public static class BuffHelper
{
    public static void GenerateBuyerPackPotion(int value, int amount)
    {
        BuffTemplates.GenerateBuyerPackPotion(value, amount);
    }

    public static void GeneratePotions(int amount)
    {
        var value = Mathf.Ceil(Collection.PeopleHelper.HpAvgMax() * 0.8f / 10f) * 10f;
        GenerateBuyerPackPotion((int)value, amount);
    }

    public static void GenerateHeal(int amount)
    {
        GeneratePotions(amount);
    }

    public static void GeneratePearls(int amount)
    {
        for (int i = 0; i < amount; i++)
        {
            Collection.World.PearlLevel++;
            BuffTemplates.GeneratePearl(Collection.World.PearlLevel);
        }
    }

    /// <summary>
    /// One of the player's resources, gems and essence aside; null when there is none.
    /// </summary>
    public static Resource GetRandomResource()
    {
        var resources = Collection.GetGroup<Resource>("resource").FindAll(x => x.Id != ResourceId.GEM && x.Id != ResourceId.ESSENCE && !x.IsSealed());
        return resources.Count == 0 ? null : resources[Random.Range(0, resources.Count)];
    }
}
