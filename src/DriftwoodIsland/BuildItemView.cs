/*
 * Shows a Build through LocationView and adds nothing of its own.
 */
using DriftwoodIsland.Data;

namespace DriftwoodIsland
{
    public class BuildItemView : LocationView<Build>
    {
    }
}
