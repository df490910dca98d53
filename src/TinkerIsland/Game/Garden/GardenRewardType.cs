/*
 * Kind of a garden reward: a bird or an essence.
 */
namespace TinkerIsland.Game.Garden
{
    public enum GardenRewardType
    {
        Bird,
        Essence
    }
}
