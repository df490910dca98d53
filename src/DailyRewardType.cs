/// <summary>
/// Which of the daily reward sets a day gives (the digits of DailyRewardContent.Order).
/// </summary>
public enum DailyRewardType
{
    SMALL = 0,
    MEDIUM = 1,
    BIG = 2
}
