/*
 * One row of a skill list: the skill type it shows and its bar.
 */
using System;
using DriftwoodIsland.Data;

namespace DriftwoodIsland
{
    [Serializable]
    public class SkillListItem
    {
        public SkillType type;
        public SkillStatView view;
    }
}
