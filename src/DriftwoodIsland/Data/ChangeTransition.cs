namespace DriftwoodIsland.Data
{
    /// <summary>
    /// A person's energy before and after a change, kept for the camp to show.
    /// </summary>
    public class ChangeTransition
    {
        public Change from;
        public Change to;
        public ChangeTransitionType type;
    }
}
