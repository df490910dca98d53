/// <summary>
/// Page kinds as bit flags; a choice page may also offer parts.
/// </summary>
[System.Flags]
public enum StoryPageType
{
    None = 0,
    Choice = 1,
    PartShop = 2
}
