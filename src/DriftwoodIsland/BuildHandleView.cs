/*
 * A dial handle that only names the Build skill.
 */
using DriftwoodIsland.Data;

namespace DriftwoodIsland
{
    public class BuildHandleView : HandleView
    {
        protected override SkillType Skill { get { return SkillType.Build; } }
    }
}
