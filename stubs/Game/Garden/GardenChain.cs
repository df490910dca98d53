// Stand-in for the garden minigame's tile chains: an addition (unlocked from a level on) grows
// through states, each transition with its animation frames.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TinkerIsland.Game.Garden
{
    public enum GardenAdditionType
    {
        FLOWER,
        TREE,
        BUSH
    }

    [Serializable]
    public class GardenAddition
    {
        public GardenAdditionType type;
        public int unlockLevel;
    }

    [Serializable]
    public class GardenTransition
    {
        public string state;
        public Sprite[] animation = new Sprite[0];
    }

    [Serializable]
    public class GardenState
    {
        public string id;
        public List<GardenTransition> transitions = new List<GardenTransition>();
    }

    [Serializable]
    public class GardenChain
    {
        public string Name;
        public GardenAddition addition;
        public GardenTransition sourceTransition;
        public List<GardenState> states = new List<GardenState>();

        public GardenState GetState(string id)
        {
            if (string.IsNullOrEmpty(id)) return null;
            return states.Find(x => x.id == id);
        }
    }
}
