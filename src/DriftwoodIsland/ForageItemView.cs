/*
 * A forage location in the forage dial, using the shared location layout.
 */
using DriftwoodIsland.Data;

namespace DriftwoodIsland
{
    public class ForageItemView : LocationView<Forage>
    {
    }
}
