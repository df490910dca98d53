/// <summary>
/// Visit phase: not started or completed, between visits, or visiting.
/// </summary>
public enum DamselStateType
{
    None,
    Waiting,
    Active
}
