using System.Collections.Generic;
using UnityEngine;

namespace DriftwoodIsland.Data
{
    /// <summary>
    /// A person is dead when out of energy; a rehab gives it back (RehabManager).
    /// </summary>
    public partial class Person
    {
        public const string GROUP = "person";

        /// <summary>
        /// Energy stands for health in this version; a legacy health is read where one is kept.
        /// </summary>
        public Amount Health
        {
            get { return _LegacyHealth != null ? (Amount)_LegacyHealth : Energy; }
        }

        public Skill FindSkill(SkillType type)
        {
            return Skills != null ? Skills.Find(x => x.Type == type) : null;
        }

        public float MaxSkill(SkillType type)
        {
            Skill skill = FindSkill(type);
            return skill != null ? skill.Max : 0;
        }

        public bool IsBusy()
        {
            return Assignment != null;
        }

        public bool IsHealing()
        {
            return Assignment != null && Assignment.Location is Rehab;
        }

        public bool IsDead()
        {
            return Energy != null && Energy.IsEmpty;
        }

        public bool IsVanilla()
        {
            return Vanilla;
        }

        public bool IsAvailable()
        {
            return !IsLocked() && !IsDead() && !IsHealing();
        }

        /// <summary>
        /// A person with charges (a helper for a few jobs) leaves once they are used.
        /// </summary>
        public bool HasCharges()
        {
            return Charge != null && Charge.Max > 0;
        }

        public void UseCharge()
        {
            if (HasCharges())
            {
                Charge.Change(new Change { current = -1 });
            }
        }

        /// <summary>
        /// Puts the tool on in place of the one worn, whose skill modifiers are taken off; returns
        /// the old one.
        /// </summary>
        public Tool Equip(Tool tool)
        {
            if (Equipment == null)
            {
                Equipment = new Equipment();
            }

            Tool old = Equipment.Tool;
            Swap(old != null ? old.SkillModifiers : null, tool != null ? tool.SkillModifiers : null);
            Equipment.Tool = tool;
            return old;
        }

        public Hat Equip(Hat hat)
        {
            if (Equipment == null)
            {
                Equipment = new Equipment();
            }

            Hat old = Equipment.Hat;
            Swap(old != null ? old.SkillModifiers : null, hat != null ? hat.SkillModifiers : null);
            Equipment.Hat = hat;
            return old;
        }

        private void Swap(List<SkillModifier> off, List<SkillModifier> on)
        {
            if (off != null)
            {
                foreach (SkillModifier modifier in off)
                {
                    Skill skill = FindSkill(modifier.Type);
                    if (skill != null)
                    {
                        skill.Change(modifier.Add().Inverse);
                    }
                }
            }

            if (on != null)
            {
                foreach (SkillModifier modifier in on)
                {
                    Add(modifier);
                }
            }
        }

        public void Add(SkillModifier modifier)
        {
            Skill skill = FindSkill(modifier.Type);
            if (skill != null)
            {
                skill.Change(modifier);
            }
        }

        /// <summary>
        /// Changes the energy; shown in camp, the change is kept for the camp to play.
        /// </summary>
        public void Add(EnergyModifier modifier, bool showEffectInCamp = false)
        {
            Change before = Energy.ToParticle();
            Energy.Change(modifier);

            if (showEffectInCamp && PersonManager.Instance != null)
            {
                Change after = Energy.ToParticle();
                PersonManager.Instance.AddPersonChangeTransition(this, before, after,
                    after.current < before.current ? ChangeTransitionType.Damage : ChangeTransitionType.Heal);
            }
        }

        /// <summary>
        /// Sets the values that follow from others: a mech's skills are its crew's together.
        /// </summary>
        public void Calculate()
        {
            Mech mech = this as Mech;
            if (mech == null || mech.Crew == null || mech.Crew.Count == 0 || Skills == null)
            {
                return;
            }

            foreach (Skill skill in Skills)
            {
                float current = 0, max = 0;
                foreach (Person member in mech.Crew)
                {
                    Skill crewSkill = member != null ? member.FindSkill(skill.Type) : null;
                    if (crewSkill != null)
                    {
                        current += crewSkill.Current;
                        max += crewSkill.Max;
                    }
                }
                skill.Max = max;
                skill.RawCurrent = current;
            }
        }

        /// <summary>
        /// Not dead, not healing and not in the middle of a job, and has the skill.
        /// </summary>
        public bool CanForage()
        {
            return CanWork() && FindSkill(SkillType.Forage) != null;
        }

        public bool CanLabor(Labor labor)
        {
            return CanWork() && (this is Bird) == (labor.Type == LaborType.Bird);
        }

        public bool CanWork()
        {
            return !IsDead() && !IsHealing() && (Assignment == null || Assignment.State != AssignmentState.Working);
        }
    }
}
