/// <summary> The pirates' challenges, taken in turn. </summary>
public enum ChallengeType
{
    CAPTAIN,
    BET
}
