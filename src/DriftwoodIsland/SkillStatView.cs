/*
 * A skill's bar. Change shows a fraction of the skill's value at once and ChangePull eases to a
 * fraction after a delay, so a new survivor's bars can fill up.
 */
using System.Collections;
using DriftwoodIsland.Data;
using DriftwoodIsland.Logic;
using UnityEngine;

namespace DriftwoodIsland
{
    public class SkillStatView : AmountStatView
    {
        public Skill Skill
        {
            get { return amount as Skill; }
        }

        public void Change(Skill skill, float fraction, float delay)
        {
            amount = skill;
            if (skill != null && statAnimator != null)
            {
                statAnimator.Set(Part(skill, fraction), Part(skill, fraction));
            }
        }

        public void ChangePull(Skill skill, float fraction, float delay)
        {
            amount = skill;
            if (skill != null && statAnimator != null && gameObject.activeInHierarchy)
            {
                StartCoroutine(Pull(Part(skill, fraction), delay));
            }
        }

        public void SetFutureAmount(float value, float delay, bool instant)
        {
            SetFutureAmount(value);
        }

        private IEnumerator Pull(Change target, float delay)
        {
            yield return new WaitForSeconds(delay);
            statAnimator.Change = target;
        }

        private static Change Part(Skill skill, float fraction)
        {
            Change change = skill.ToParticle();
            change.current = change.min + (change.current - change.min) * fraction;
            return change;
        }
    }
}
