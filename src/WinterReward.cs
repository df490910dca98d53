using System;

/// <summary>
/// An entry of the winter event's reward list (WinterLiveEvent.rewards); nothing reads an
/// entry's values, so it declares none.
/// </summary>
[Serializable]
public class WinterReward
{
}
