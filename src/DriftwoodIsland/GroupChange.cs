/*
 * What NavigatableGroup.OnChange reports: the model left and the model now current.
 */
using DriftwoodIsland.Data;

namespace DriftwoodIsland
{
    public class GroupChange<T> where T : Base
    {
        public T previous;
        public T current;

        public GroupChange(T previous, T current)
        {
            this.previous = previous;
            this.current = current;
        }
    }
}
