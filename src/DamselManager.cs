/*
 * Drives the damsel's recurring visits from Update. Once the game is ready and her explore is
 * unlocked, the first Update stamps the start time; from then the state is Active during the first
 * Visit.Duration of each Visit.Delay period counted from that stamp, and Waiting otherwise. Update
 * places her story on the explore while Active, removes it otherwise, and passes the state to
 * onStateChange on each frame. OnChoice reads the damsel meta of story choices to set the castle
 * and completion flags, and progress is saved as JSON under one Collection key.
 */
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.Events;

using DriftwoodIsland;
using DriftwoodIsland.Data;
using DriftwoodIsland.Logic;

/// <summary>
/// The damsel's visits to her isle: once the damsel explore is unlocked (teased), she visits for
/// Visit.Duration in every Visit.Delay. During a visit, work at her explore plays her story; its choices'
/// damsel meta show the castle ("castle") or end the visits ("complete").
/// </summary>
public class DamselManager : MonoBehaviour
{
    /// <summary>
    /// The Collection string key that holds the JSON of DamselData.
    /// </summary>
    const string SAVE_KEY = "damsel";

    [Serializable]
    public class DamselData
    {
        public bool isCompleted;
        public bool shownCastle;
        /// <summary>
        /// Round-trip ("o") text of the first visit's start; empty until the explore is unlocked.
        /// </summary>
        public string start;
    }

    [Serializable]
    public class DamselVisit
    {
        /// <summary>
        /// In seconds: by default a two-hour visit in every 24 hours.
        /// </summary>
        public int duration = 7200;
        public int delay = 86400;
        public TimeSpan Duration { get { return TimeSpan.FromSeconds(duration); } }
        public TimeSpan Delay { get { return TimeSpan.FromSeconds(delay); } }
    }

    [Serializable]
    public class DamselSettings
    {
        public DamselVisit Visit = new DamselVisit();
    }

    public class StateEvent : UnityEvent<DamselState> { }

    public static DamselManager instance;
    /// <summary>
    /// Static and shared; OnDestroy removes all of its listeners, whoever added them.
    /// </summary>
    public static StateEvent onStateChange = new StateEvent();

    [SerializeField] DamselSettings settings = new DamselSettings();
    [SerializeField] DamselIsleView isleView;
    [SerializeField] string exploreId = "explore_damsel";
    [SerializeField] string storyId = "story_damsel";

    DamselData data;
    Explore explore;

    public DamselIsleView IsleView { get { return isleView; } }

    void Awake()
    {
        instance = this;
        StoryManager.onChoice.AddListener(OnChoice);
        Game.OnGameChanged.AddListener(OnGameChanged);
    }

    void OnDestroy()
    {
        onStateChange.RemoveAllListeners();
    }

    void OnGameChanged(bool changed)
    {
        // Dropping data makes the next Update reload the explore and the saved data for the
        // changed game.
        data = null;
    }

    void Update()
    {
        if (!Game.IsReady || Game.IsSaving || Collection.GameData == null) return;
        // Load sets explore, which IsTeased and the story calls below rely on.
        if (data == null) Load();
        if (!IsTeased()) return;

        // Stamped only once, since HasStarted stays true afterwards and IsCompleted blocks a
        // finished run.
        if (!HasStarted() && !IsCompleted())
        {
            data.start = Hourglass.ProjectedNow.ToString("o", CultureInfo.InvariantCulture);
            if (isleView != null) isleView.markedForNew = true;
            Save();
        }

        DamselStateType type = GetCurrentState();
        // Placing only when the explore has no stories keeps it from placing again on each frame.
        if (type == DamselStateType.Active && !explore.HasStories()) Visit();
        else if (type != DamselStateType.Active && explore.HasStories()) explore.RemoveStory(storyId);

        onStateChange.Invoke(new DamselState() { Type = type, Data = data, Settings = settings });
    }

    void Load()
    {
        explore = Collection.GetObject<Explore>(exploreId);
        string json;
        // A missing or empty saved string gives fresh data with no start, so the isle stays
        // hidden.
        data = Collection.TryGetString(SAVE_KEY, out json) && !string.IsNullOrEmpty(json) ? JsonUtility.FromJson<DamselData>(json) : new DamselData();
        if (isleView != null) isleView.gameObject.SetActive(HasStarted());
    }

    public void Save()
    {
        if (data != null) Collection.TrySetString(SAVE_KEY, JsonUtility.ToJson(data));
    }

    public bool IsTeased() { return explore != null && !explore.IsLocked(); }

    public bool HasStarted() { return data != null && !string.IsNullOrEmpty(data.start); }

    public bool IsCompleted() { return data != null && data.isCompleted; }

    public bool ShownCastle() { return data != null && data.shownCastle; }

    /// <summary> When the current visit began (or the coming one, while she waits). </summary>
    public DateTime GetStart()
    {
        if (!HasStarted()) return Hourglass.ProjectedNow;
        DateTime start = DateTime.Parse(data.start, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
        // Whole Delay periods since the start: started at 10:00, now 11:00 the next day, one
        // cycle, so the visit began 10:00 today. Integer division and Max(0) keep a start later
        // than now at the stamped start.
        long cycles = Math.Max(0, (Hourglass.ProjectedNow - start).Ticks / settings.Visit.Delay.Ticks);
        return start + TimeSpan.FromTicks(cycles * settings.Visit.Delay.Ticks);
    }

    public DamselStateType GetCurrentState()
    {
        if (!HasStarted() || IsCompleted()) return DamselStateType.None;
        // Strictly before the end: with the default 2 hours, at exactly 12:00 after a 10:00 start
        // the state is Waiting.
        return Hourglass.ProjectedNow < GetStart() + settings.Visit.Duration ? DamselStateType.Active : DamselStateType.Waiting;
    }

    void Visit()
    {
        // The view refreshes only when placing succeeds.
        if (explore.PlaceStory(storyId)) Game.ExploreView.Refresh();
    }

    void OnChoice(StoryChoice choice)
    {
        // Choices before Load, or without meta, are ignored.
        if (data == null || !choice.HasContent("meta")) return;
        var meta = choice.GetMeta("damsel") as System.Collections.Generic.Dictionary<string, object>;
        object value;
        if (meta == null || !meta.TryGetValue("value", out value)) return;

        // castle and complete are separate flags; any other value changes nothing but is still
        // saved.
        if ((value as string) == "castle") data.shownCastle = true;
        if ((value as string) == "complete")
        {
            data.isCompleted = true;
            explore.RemoveStory(storyId);
        }
        Save();
    }
}
