using System;

/// <summary> An enemy that a hunt may bring, from which level on, and how likely (Chance, a weight). </summary>
[Serializable]
public struct EnemySpawn
{
    public string Id;
    public int Uid;
    public int Cid;
    public int Version;
    public int MinLevel;
    public int MaxLevel;
    public int Chance;
}
