/*
 * A hunt entry that adds nothing to the explore view it extends.
 */
namespace DriftwoodIsland
{
    public class HuntItemView : ExploreView
    {
    }
}
