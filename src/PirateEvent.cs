/// <summary> A challenge moved on (type), and whether it is complete. </summary>
public class PirateEvent : UnityEngine.Events.UnityEvent<ChallengeType, bool> { }
