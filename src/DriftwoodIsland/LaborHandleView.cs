/*
 * A dial handle for labor that keeps the base Skill, None.
 */
namespace DriftwoodIsland
{
    public class LaborHandleView : HandleView
    {
    }
}
