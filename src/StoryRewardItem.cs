using System;

/// <summary> A reward that comes with the given chance (percent): Amount of the item Id, or of the kind Type gives. </summary>
[Serializable]
public struct StoryRewardItem
{
    public HuntRewardType Type;
    public int Chance;
    public int Amount;
    public string Id;
}
