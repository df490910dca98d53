// Stand-in for the garden minigame's board model: the level being played (number, goals, reward)
// and the special items held, as the garden popups read them.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TinkerIsland.Game.Garden
{
    [Serializable]
    public class GardenModel
    {
        public GardenLevel level;
        public int specialFiveMoves;
        public int specialBombCount;
    }

    [Serializable]
    public class GardenLevel
    {
        public int level;
        public GardenReward reward;
        public List<GardenLevelGoal> goals = new List<GardenLevelGoal>();
    }

    [Serializable]
    public class GardenLevelGoal
    {
        public string produce;
        public int target;
    }

    [Serializable]
    public class GardenReward
    {
        public GardenRewardType type;
        public GardenRewardRarity rarity;
    }

    public class GardenRewardConfig
    {
        public Sprite icon;
        public string LevelText;
        public string LevelTextSub;
    }

    public class GardenProduceConfig
    {
        public Sprite icon;
        public string LevelText;
    }
}
