/*
 * Adds no members of its own, so it behaves exactly as ExploreView does.
 */
namespace DriftwoodIsland
{
    public class PirateItemView : ExploreView
    {
    }
}
