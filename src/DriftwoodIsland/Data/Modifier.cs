/*
 * Converts a modifier into a Change of its current, max and min values, and applies a Change to
 * them by addition.
 */
namespace DriftwoodIsland.Data
{
    public partial class Modifier
    {
        /// <summary>
        /// The modifier's values as a change.
        /// </summary>
        public Change Add()
        {
            return new Change { current = Current, max = Max, min = Min };
        }

        /// <summary>
        /// Adds rather than sets, so a negative change lowers values.
        /// </summary>
        public void Change(Change change)
        {
            Current += change.current;
            Max += change.max;
            Min += change.min;
        }
    }
}
