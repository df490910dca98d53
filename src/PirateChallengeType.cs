/// <summary>
/// Serializable enum naming three pirate challenge kinds: resource, grind and fight.
/// </summary>
[System.Serializable]
public enum PirateChallengeType
{
    Resource,
    Grind,
    Fight,
}
