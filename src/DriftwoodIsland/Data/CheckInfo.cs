namespace DriftwoodIsland.Data
{
    /// <summary>
    /// A check's outcome: whether the want may fire, and the location progress it was checked at
    /// (1 when it checks none), which orders the stories it starts.
    /// </summary>
    public struct CheckInfo
    {
        public bool canTrigger;
        public float progress;
    }
}
