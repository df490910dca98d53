using System;

namespace DriftwoodIsland.Data
{
    /// <summary>
    /// A labor produces its item while people work there: ItemModifier.Current is the production an
    /// hour at factor 1, and each worker adds BaseFactor plus SkillFactor times its best skill to
    /// the factor, which Calculate keeps in ItemModifier.PercentCurrent.
    /// </summary>
    public partial class Labor
    {
        public void Calculate()
        {
            if (ItemModifier == null)
            {
                return;
            }

            float factor = 0;
            if (IsOccupied())
            {
                foreach (Person person in Assignment.People)
                {
                    float best = 0;
                    if (person != null && person.Skills != null)
                    {
                        foreach (Skill skill in person.Skills)
                        {
                            best = skill.IsHidden ? best : Math.Max(best, skill.Current);
                        }
                    }
                    factor += BaseFactor + SkillFactor * best;
                }
            }

            ItemModifier.PercentCurrent = factor;
        }

        public bool HasProduction()
        {
            return ItemModifier != null && ItemModifier.Item != null && ItemModifier.Current > 0;
        }

        /// <summary>
        /// What the workers here produce between the two times.
        /// </summary>
        public ItemModifier Production(DateTime start, DateTime end)
        {
            Calculate();

            ItemModifier production = new ItemModifier();
            production.Item = ItemModifier.Item;
            production.Current = ItemModifier.Current * ItemModifier.PercentCurrent * (float)(end - start).TotalHours;
            return production;
        }
    }
}
