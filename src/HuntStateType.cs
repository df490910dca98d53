/// <summary>
/// A hunt's phase: none, waiting for its start, active, or over.
/// </summary>
public enum HuntStateType
{
    None,
    Waiting,
    Active,
    Over
}
