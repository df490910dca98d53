/*
 * Serializable reward entry with a type, chance and amount. Id is NonSerialized, so serializers
 * skip it; ToString prints all four fields.
 */
using UnityEngine;

[System.Serializable]
public struct HuntRewardItem
{
    public HuntRewardType Type;
    public int Chance;
	public int Amount;
    [System.NonSerialized]
    public string Id;

    public override string ToString()
    {
        return string.Format("[HuntRewardItem] Type: {0}, Chance: {1}, Amount: {2}, Id:{3}", Type, Chance, Amount, Id);
    }
}
