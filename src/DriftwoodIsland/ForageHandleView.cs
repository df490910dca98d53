/*
 * A dial handle whose hover hints use a person card's forage skill.
 */
using DriftwoodIsland.Data;

namespace DriftwoodIsland
{
    public class ForageHandleView : HandleView
    {
        protected override SkillType Skill { get { return SkillType.Forage; } }
    }
}
