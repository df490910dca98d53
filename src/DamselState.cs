/// <summary> Where the damsel's visits stand: the state, the saved progress and the visit times. </summary>
public struct DamselState
{
    public DamselStateType Type;
    public DamselManager.DamselData Data;
    public DamselManager.DamselSettings Settings;
}
