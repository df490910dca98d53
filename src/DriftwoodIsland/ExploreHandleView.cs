/*
 * Binds HandleView to the explore skill; everything else is inherited.
 */
using DriftwoodIsland.Data;

namespace DriftwoodIsland
{
    public class ExploreHandleView : HandleView
    {
        protected override SkillType Skill { get { return SkillType.Explore; } }
    }
}
