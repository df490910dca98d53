/*
 * The list of parts the player has found for builds.
 */
namespace DriftwoodIsland
{
    public class PartsListView : ResourceListView
    {
        public PartsListView()
        {
            groupId = "part";
        }
    }
}
