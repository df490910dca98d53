using DriftwoodIsland.Data;

namespace DriftwoodIsland
{
    /// <summary>
    /// One achievement tier: completed once its counter reaches the target. The counter and the
    /// claimed flag live in GameData.Achievements, so they are saved with the game.
    /// </summary>
    public class Achievement
    {
        public string id;
        public EventTrigger trigger;
        public int target;
        // the previous tier, shown first
        public Achievement displayCondition;

        public AchievementInfo Info
        {
            get
            {
                var list = Collection.GameData.Achievements;
                if (list != null)
                {
                    foreach (var info in list)
                    {
                        if (info.Id == id)
                        {
                            return info;
                        }
                    }
                }
                return new AchievementInfo { Id = id };
            }
            set
            {
                var data = Collection.GameData;
                if (data.Achievements == null)
                {
                    data.Achievements = new System.Collections.Generic.List<AchievementInfo>();
                }
                var index = data.Achievements.FindIndex(x => x.Id == id);
                if (index < 0)
                {
                    data.Achievements.Add(value);
                }
                else
                {
                    data.Achievements[index] = value;
                }
            }
        }

        public float Counter { get { return Info.Counter; } }

        public bool IsCompleted { get { return Info.Counter >= target; } }

        public bool IsClaimed { get { return Info.RewardClaimed; } }
    }
}
