namespace DriftwoodIsland.Data
{
    /// <summary>
    /// A want whose check passed, waiting for its gain.
    /// </summary>
    public class TriggeredWant
    {
        public Want want;
        public CheckInfo checkInfo;
        public Base origin;
    }
}
