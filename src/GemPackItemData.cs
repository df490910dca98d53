using System;

/// <summary>
/// One gem offer of a gem pack: its sku and whether it is the discounted one.
/// </summary>
[Serializable]
public class GemPackItemData
{
    public bool isDiscounted;
    public string sku;
}
