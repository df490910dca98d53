using System;

/// <summary>
/// The daily pack of the current day, generated from the day's seed (ValuePackDailyData).
/// </summary>
[Serializable]
public class DailyPackData
{
    public int seed;
    public int packType;
    public int itemType;
    public int itemAmount;
    public int gemAmount;
    public string resourceOneId;
    public int resourceOneAmount;
    public string resourceTwoId;
    public int resourceTwoAmount;
}
