/*
 * Counts a build's parts, taking a missing Parts list as zero.
 */
namespace DriftwoodIsland.Data
{
    public partial class Build
    {
        public int NumberOfParts()
        {
            return Parts != null ? Parts.Count : 0;
        }
    }
}
