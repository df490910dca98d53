using System;

[Serializable]
public enum StoryRewardType
{
    Resource,
    Essence,
    Potion,
    Pearl,
    Part,
    Gem
}
