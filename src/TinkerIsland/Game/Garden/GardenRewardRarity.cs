/*
 * Rarity grade of a garden reward, in three steps.
 */
namespace TinkerIsland.Game.Garden
{
    public enum GardenRewardRarity
    {
        Common,
        Rare,
        Epic
    }
}
