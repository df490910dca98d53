/*
 * A labor location in the labor dial, using the shared location layout.
 */
using DriftwoodIsland.Data;

namespace DriftwoodIsland
{
    public class LaborItemView : LocationView<Labor>
    {
    }
}
