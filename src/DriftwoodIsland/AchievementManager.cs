using System.Collections.Generic;

namespace DriftwoodIsland
{
    /// <summary>
    /// Counts game events into the achievements, three tiers a family, with the ids the stores
    /// know them by (GamecenterConnection).
    /// </summary>
    public class AchievementManager
    {
        public static AchievementManager instance;

        public List<Achievement> achievements = new List<Achievement>();

        public static void Init()
        {
            instance = new AchievementManager();
            instance.Add("achievement_taskmaster", EventTrigger.PERFORM_TASK, 25, 250, 2500);
            instance.Add("achievement_consumer", EventTrigger.CONSUME_PEARL, 5, 25, 100);
            instance.Add("achievement_healer", EventTrigger.HEAL, 5, 25, 100);
            instance.Add("achievement_chum", EventTrigger.HAVE_FRIEND, 1, 5, 10);
            instance.Add("achievement_adventurer", EventTrigger.COMPLETE_EXPLORE, 1, 25, 100);
            instance.Add("achievement_architect", EventTrigger.COMPLETE_BUILD, 1, 25, 100);
            instance.Add("achievement_toolsmith", EventTrigger.BUILD_TOOL, 3, 10, 30);
            instance.Add("achievement_developer", EventTrigger.UPGRADE, 3, 10, 30);
        }

        private void Add(string family, EventTrigger trigger, params int[] targets)
        {
            Achievement previous = null;
            for (int i = 0; i < targets.Length; i++)
            {
                var achievement = new Achievement { id = family + "_" + (i + 1), trigger = trigger, target = targets[i], displayCondition = previous };
                achievements.Add(achievement);
                previous = achievement;
            }
        }

        /// <summary>
        /// Adds amount to every achievement of the trigger, or sets it when increment is false (a
        /// count that is known as a whole, such as the number of friends).
        /// </summary>
        public static void TriggerEvent(EventTrigger trigger, string id = null, int amount = 1, bool increment = true)
        {
            if (instance == null || Data.Collection.GameData == null)
            {
                return;
            }

            foreach (var achievement in instance.achievements)
            {
                if (achievement.trigger != trigger)
                {
                    continue;
                }

                var info = achievement.Info;
                info.Counter = increment ? info.Counter + amount : amount;
                achievement.Info = info;
            }
        }
    }
}
