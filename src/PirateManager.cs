using System;
using System.Collections.Generic;
using UnityEngine;

using DriftwoodIsland;
using DriftwoodIsland.Data;
using DriftwoodIsland.Logic;

/// <summary>
/// The pirates at the pirate explore: work there plays the current challenge's story. The captain's
/// stories come first; once its story line moves on, a bet of three rounds follows (bet templates of the
/// cookbook), then the captain again. Their state is saved with the game.
/// </summary>
public class PirateManager : MonoBehaviour
{
    const string SAVE_KEY = "pirates";

    [Serializable]
    public class PirateData
    {
        public ChallengeType challenge = ChallengeType.CAPTAIN;
        public int tier;
        public CaptainPartData captain;
        public BetPartData bet;
        public PirateFlagData flags = new PirateFlagData();
    }

    public struct State
    {
        public PirateData Data;
    }

    public static PirateManager instance;
    [SerializeField] List<string> betTemplates = new List<string>() { "pirate_bet_1" };

    PirateData data;
    PirateExplore origin;
    CaptainChallenge captain;
    BetChallenge bet;

    void Awake()
    {
        instance = this;
        Work.OnAssignmentComplete.AddListener(OnAssignmentComplete);
    }

    void Update()
    {
        if (data == null && Game.IsReady && !Game.IsSaving && Collection.GameData != null) Load();
    }

    public static State GetState()
    {
        return new State() { Data = instance != null ? instance.data : null };
    }

    void Load()
    {
        List<PirateExplore> explores = Collection.GetGroup<PirateExplore>("explore", true);
        origin = explores != null && explores.Count > 0 ? explores[0] : null;
        if (origin == null || origin.IsLocked()) return;

        string json;
        data = Collection.TryGetString(SAVE_KEY, out json) && !string.IsNullOrEmpty(json) ? JsonUtility.FromJson<PirateData>(json) : new PirateData();

        captain = new CaptainChallenge(origin);
        captain.Load(data.captain);
        captain.onComplete.AddListener(OnComplete);

        bet = new BetChallenge(origin);
        if (data.bet != null && data.bet.templates.Count > 0) bet.Load(data.bet);
        else if (data.challenge == ChallengeType.BET) data.bet = bet.Create(data.tier, betTemplates);
        bet.onComplete.AddListener(OnComplete);
    }

    public void Save()
    {
        if (data == null) return;
        data.captain = captain.Save();
        data.bet = data.challenge == ChallengeType.BET ? bet.Save() : null;
        Collection.TrySetString(SAVE_KEY, JsonUtility.ToJson(data));
    }

    /// <summary> Work done at the pirate explore plays the current challenge's story. </summary>
    void OnAssignmentComplete(Assignment assignment)
    {
        if (data == null || assignment.Location != origin || origin.HasStories()) return;

        List<Person> people = new List<Person>(assignment.People);
        if (data.challenge == ChallengeType.BET) bet.TriggerStory(origin, people);
        else captain.TriggerStory(origin, people);
    }

    void OnComplete(ChallengeType type, bool complete)
    {
        if (complete && type == ChallengeType.CAPTAIN)
        {
            data.challenge = ChallengeType.BET;
            data.bet = bet.Create(data.tier, betTemplates);
        }
        else if (complete && type == ChallengeType.BET)
        {
            data.tier = Mathf.Min(data.tier + 1, 2);
            data.challenge = ChallengeType.CAPTAIN;
        }
        Save();
    }

    public void ForceCaptainData(CaptainPartData captainData)
    {
        captain.Load(captainData);
        Save();
    }

    /// <summary> Gives the pirate flag of that image name. </summary>
    public void ForceFlagReward(string flagId)
    {
        int index = data.flags.pirateImageNames.IndexOf(flagId);
        if (index < 0) return;
        data.flags.hasFlags[index] = true;
        Save();
    }

    /// <summary> Takes the pirates up again from the game's data, after it was replaced. </summary>
    public void ForceReload()
    {
        data = null;
        origin = null;
        captain = null;
        bet = null;
    }
}
