/*
 * Serializable data types for hunts. EnemySettings holds one enemy's level, tier, energy, fight
 * skill and chance. HuntData holds a hunt's completion flag, spawned enemy, start, end and current
 * times as both strings and DateTime values, plus level, tier and kill counts. Neither type has
 * logic besides ToString.
 */
using DriftwoodIsland.Data;
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public struct EnemySettings
{
    public int Level;
    public int Tier;
    public float EnergyCurrent;
    public float EnergyMax;
    public float FightSkillCurrent;
    public float FightSkillMax;
    public float Chance;

    /// <summary>
    /// Returns a fixed label with no field values.
    /// </summary>
    public override string ToString() => $"[EnemySettings]";
}

[Serializable]
public class HuntData
{
    public const float SKILL_FACTOR = 0.03f;
    public const int MIN_LEVEL = 1;
    public const int INIT_MAX_LEVEL = 60;
    public const int MIN_TIER = 1;
    public const int MAX_TIER = 3;

    public bool IsComplete;
    public EnemySpawn Enemy;
    public bool TriedToFight;

    public string _huntStart;
    public string _huntEnd;
    public string _huntCurrent;

    public DateTime HuntStart;
    public DateTime HuntEnd;
    public DateTime HuntCurrent;
    /// <summary>
    /// Level and Tier default to 1, equal to MIN_LEVEL and MIN_TIER.
    /// </summary>
    public int Level = 1;
    public int Tier = 1;

    public List<int> KillCount = new List<int>();

    /// <summary>
    /// Joins only Level and Tier with commas, giving "[HuntData] = Level: 1,Tier: 1" for the
    /// defaults.
    /// </summary>
    public override string ToString() {
        var s = new List<string>();
        s.Add($"Level: {Level}");
        s.Add($"Tier: {Tier}");
        var format = "[HuntData] = {0}";
        return string.Format(format, string.Join(",", s.ToArray()));
    }
}
