/*
 * Live event trigger that sets Collection.Flavor to its TAG while Active and clears it in every
 * other state, passing true to Blacklist for its locations in all four states. Completion means
 * the final elf Person is no longer sealed. Completion, or full discovery of the display location,
 * lifts the fog of war. On ending, the outro is recorded as seen. Explore and Person lookups are
 * cached once found.
 */
using System;
using System.Collections.Generic;
using DriftwoodIsland.Data;
using UnityEngine;

[Serializable]
public class XmasLiveEvent : LiveEventTrigger
{
    public const string TAG = "chr";
    public const string NORMAL_SOCK = "part_normal_sock";
    public const string GOLDEN_SOCK = "part_golden_sock";

    [Header("Locations")] public List<string> locations;

    [Header("Intro Story")] public string introStoryId;
    public string introStoryLocation;

    [Header("End Story")] public string failStoryId;
    public string failStoryLocation;


    [Header("Completed")] private Explore conditionLocation;
    private Explore displayAfterLocation;
    private Person completePerson;

    public int dailyCounter;

    [Header("Display and unlock locations")]
    public string unlockLocationId = "explore_clearing";

    public string displayLocationId = "explore_palms";

    public string finalElf = "person_elf_10";

    protected override void UpdateState()
    {
        base.UpdateState();

        switch (liveEvent.State)
        {
            case LiveEventState.None:

                Blacklist(locations, true);
                // Outside the Active state, the flavor is cleared only when one is set.
                if (!string.IsNullOrEmpty(Collection.Flavor))
                {
                    Collection.Flavor = null;
                }

                break;

            case LiveEventState.Waiting:

                Blacklist(locations, true);
                if (!string.IsNullOrEmpty(Collection.Flavor))
                {
                    Collection.Flavor = null;
                }

                break;

            case LiveEventState.Active:

                Blacklist(locations, true);
                // Only an empty flavor is replaced, so a flavor that is already set stays while
                // the event is Active.
                if (string.IsNullOrEmpty(Collection.Flavor))
                {
                    Collection.Flavor = TAG;
                }

                break;

            case LiveEventState.Ended:
                Blacklist(locations, true);

                if (!string.IsNullOrEmpty(Collection.Flavor))
                {
                    Collection.Flavor = null;
                }
                break;
        }
    }

    public override void Load(LiveEvent liveEvent)
    {
        base.Load(liveEvent);
    }

    protected override void OnReset()
    {
    }

    public override void OnEventNone()
    {
        base.OnEventNone();
    }

    public override void OnEventWaiting()
    {
        base.OnEventWaiting();
    }

    public override void OnEventActive()
    {
        base.OnEventActive();
    }

    public override void OnEventEnded()
    {
        base.OnEventEnded();

        var failLocation = Collection.GetObject<Location>(failStoryLocation);
        // SeenOutroStory ends true in every case: this branch covers an incomplete event and the
        // OR below covers a completed one.
        if (!IsComplete() && !liveEvent.SeenOutroStory)
        {
            liveEvent.SeenOutroStory = true;
        }

        liveEvent.SeenOutroStory |= IsComplete();
    }


    public override bool HasFogOfWar()
    {
        // The fog stays until the event is complete or the display location is fully discovered.
        return !IsComplete() && !DisplayCondition();
    }

    public bool DisplayCondition()
    {
        if (displayAfterLocation == null)
            displayAfterLocation = Collection.GetObject<Explore>(displayLocationId);
        return displayAfterLocation != null && displayAfterLocation.Discover.Amount.IsFull();
    }

    public override bool HasConditions()
    {
        // The unlock condition is full discovery of unlockLocationId; the Explore is cached once
        // found.
        if (conditionLocation == null)
            conditionLocation = Collection.GetObject<Explore>(unlockLocationId);
        return conditionLocation != null && conditionLocation.Discover.Amount.IsFull();
    }

    public string GetConditionsText()
    {
        if (displayAfterLocation == null)
            displayAfterLocation = Collection.GetObject<Explore>(displayLocationId);

        // displayLocationId must resolve to an Explore, since its title is read unchecked.
        return string.Format(Localization.Get("LOCATION_DIRECTION"),
            displayAfterLocation.DescriptionInfo.Title);
    }


    public override bool IsComplete()
    {
        // finalElf must resolve to a Person. The cache is set only when the lookup succeeds, and
        // the seal check has no null guard.
        if (completePerson == null)
            completePerson = Collection.GetObject<Person>(finalElf);
        return !completePerson.IsSealed();
    }
}
