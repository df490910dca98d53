namespace DriftwoodIsland
{
    /// <summary>
    /// The game events that count towards achievements (AchievementManager.TriggerEvent).
    /// </summary>
    public enum EventTrigger
    {
        PERFORM_TASK,
        CONSUME_PEARL,
        HEAL,
        HAVE_FRIEND,
        COMPLETE_EXPLORE,
        COMPLETE_BUILD,
        BUILD_TOOL,
        UPGRADE
    }
}
