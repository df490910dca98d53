using System;

/// <summary>
/// The gem pack of the current day: which of the packs the day's seed picked (ValuePackGemData).
/// </summary>
[Serializable]
public class GemPackData
{
    public int seed;
    public int index;
}
