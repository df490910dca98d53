/*
 * Lists a person's visible skills, one SkillStatView each from the views pool.
 */
using System.Collections.Generic;
using DriftwoodIsland.Data;
using PathologicalGames;
using UnityEngine;

namespace DriftwoodIsland
{
    public class SkillListView : BasicView
    {
        protected Person person;
        protected List<SkillStatView> views = new List<SkillStatView>();

        public Person Person
        {
            get { return person; }
            set
            {
                person = value;
                Refresh();
            }
        }

        /// <summary>
        /// Reuses the pooled views. Surplus views are cleared and despawned from the end, missing
        /// ones are spawned, and each view gets its skill in list order. Null and hidden skills are
        /// left out, and with no person every view is removed.
        /// </summary>
        public override void Refresh()
        {
            List<Skill> skills = new List<Skill>();
            if (person != null && person.Skills != null)
            {
                skills = person.Skills.FindAll(skill => skill != null && !skill.IsHidden);
            }

            while (views.Count > skills.Count)
            {
                views[views.Count - 1].Clear();
                PoolManager.Pools["views"].Despawn(views[views.Count - 1].transform);
                views.RemoveAt(views.Count - 1);
            }

            for (int i = 0; i < skills.Count; i++)
            {
                if (i == views.Count)
                {
                    // A view is spawned only when the index reaches the end of the list, so
                    // existing views are kept.
                    views.Add(PoolManager.Pools["views"].Spawn("SkillStatView", transform).GetComponent<SkillStatView>());
                }
                views[i].Amount = skills[i];
            }
        }

        public override void Clear()
        {
            // Going through the setter refreshes with no person, which despawns every view.
            Person = null;
        }
    }
}
