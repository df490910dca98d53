namespace DriftwoodIsland.Data
{
    public partial class Skill
    {
        /// <summary>
        /// The progress one work with this skill adds to a location.
        /// </summary>
        public Change Work()
        {
            return new Change { current = Current };
        }
    }
}
