/*
 * Winter live event trigger. Each state update blacklists the event's locations until the event is
 * Active or Ended, then hands the trigger to the explore view. The intro story plays once the
 * unlock location is fully discovered, or on ending if it never played. A fail story follows an
 * ending without completion. Completion means holding a yeti or dragon key. Reward creates each
 * reward story only once and records it as an int in the collection. Lookups are cached in private
 * fields after their first successful find.
 */
using System;
using System.Collections.Generic;
using DriftwoodIsland;
using DriftwoodIsland.Data;
using UnityEngine;

[Serializable]
public class WinterLiveEvent : LiveEventTrigger
{
    [Header("Map")] public bool showDragon;
    public bool showVillage;

    [Header("Locations")] public List<string> locations;

    [Header("rewards")] public List<WinterReward> rewards;

    [Header("Intro Story")] public string introStoryId;
    public string introStoryLocation;

    [Header("End Story")] public string failStoryId;
    public string failStoryLocation;

    [Header("Completed")] public string yetiCondition;
    public string dragonCondition;

    private Key yetiConditionKey;
    private Key dragonConditionKey;
    [Header("Conditions")] private Explore conditionLocation;
    private Explore displayAfterLocation;

    [Header("Display and unlock locations")]
    public string unlockLocationId = "explore_jungle";

    public string displayLocationId = "explore_waterfall";

    protected override void UpdateState()
    {
        base.UpdateState();

        // Passes true to Blacklist while None or Waiting and false while Active or Ended.
        switch (liveEvent.State)
        {
            case LiveEventState.None:

                Blacklist(locations, true);
                break;

            case LiveEventState.Waiting:

                Blacklist(locations, true);

                break;

            case LiveEventState.Active:
                Blacklist(locations, false);
                break;

            case LiveEventState.Ended:
                var location = Collection.GetObject<Location>(introStoryLocation);

                // A player who missed the Active phase still gets the intro once the conditions
                // are met. Marking the outro seen as well keeps the fail story from following it.
                if (location != null && !liveEvent.SeenIntroStory && HasConditions())
                {
                    StoryManager.CreateStory(introStoryId, location, null, 1f, true);
                    liveEvent.SeenIntroStory = true;
                    liveEvent.SeenOutroStory = true;
                }

                Blacklist(locations, false);
                break;
        }

        Game.ExploreView.SetLiveEvent(this);
    }

    public override void OnEventActive()
    {
        base.OnEventActive();
        // Without the unlock conditions no intro plays here; the Ended branch of UpdateState can
        // still play it later.
        if (!HasConditions())
            return;
        var location = Collection.GetObject<Location>(introStoryLocation);
        if (location != null && !liveEvent.SeenIntroStory)
        {
            StoryManager.CreateStory(introStoryId, location);
            liveEvent.SeenIntroStory = true;
        }
    }

    public override void OnEventEnded()
    {
        base.OnEventEnded();
        if (!HasConditions())
            return;

        var location = Collection.GetObject<Location>(introStoryLocation);
        // Playing the intro now also marks the outro seen, so the fail check below is skipped in
        // the same call.
        if (location != null && !liveEvent.SeenIntroStory)
        {
            StoryManager.CreateStory(introStoryId, location);
            liveEvent.SeenIntroStory = true;
            liveEvent.SeenOutroStory = true;
        }

        var failLocation = Collection.GetObject<Location>(failStoryLocation);
        // The fail story plays only for an incomplete event whose outro has not been seen.
        if (failLocation != null && !liveEvent.SeenOutroStory && !IsComplete())
        {
            StoryManager.CreateStory(failStoryId, failLocation);
            liveEvent.SeenOutroStory = true;
        }
    }


    public override void OnEventNone()
    {
        base.OnEventNone();
    }

    public override void OnEventWaiting()
    {
        base.OnEventWaiting();
    }

    public bool DisplayCondition()
    {
        // The result is cached only once found, so a missing location is looked up again on the
        // next call.
        if (displayAfterLocation == null)
            displayAfterLocation = Collection.GetObject<Explore>(displayLocationId);
        var isWaterFallUnlocked = displayAfterLocation != null && displayAfterLocation.Discover.Amount.IsFull();

        return isWaterFallUnlocked;
    }

    public override bool HasConditions()
    {
        // Once the intro has been seen, the conditions count as met whatever the unlock location's
        // state.
        if (liveEvent.SeenIntroStory)
            return true;

        if (conditionLocation == null)
            conditionLocation = Collection.GetObject<Explore>(unlockLocationId);
        var isJungleUnlocked = conditionLocation != null && conditionLocation.Discover.Amount.IsFull();

        return isJungleUnlocked;
    }

    public string GetConditionsText()
    {
        if (displayAfterLocation == null)
            displayAfterLocation = Collection.GetObject<Explore>(displayLocationId);

        // displayLocationId must resolve to an Explore, because its title is read without a null
        // check.
        return string.Format(Localization.Get("LOCATION_DIRECTION"),
            displayAfterLocation.DescriptionInfo.Title);
    }

    public bool HaveYeti()
    {
        if (yetiConditionKey == null)
            yetiConditionKey = Collection.GetObject<Key>(yetiCondition);
        // True while at least one yeti key is held; a key object that cannot be found counts as
        // none.
        return yetiConditionKey != null && !yetiConditionKey.Amount.IsEmpty();
    }

    public bool HaveDragon()
    {
        if (dragonConditionKey == null)
            dragonConditionKey = Collection.GetObject<Key>(dragonCondition);
        return dragonConditionKey != null && !dragonConditionKey.Amount.IsEmpty();
    }

    public override bool HasFogOfWar()
    {
        // No fog while the event runs or after completion; otherwise the fog stays until the
        // unlock conditions are met.
        if (IsActive() || IsComplete())
            return false;

        if (IsComplete())
            return false;

        return !HasConditions();
    }

    public override bool IsComplete()
    {
        return HaveYeti() || HaveDragon();
    }

    public List<WinterReward> GetRewards()
    {
        return new List<WinterReward>();
    }

    public override void Reward(string id, Base origin)
    {
        // An Ended event grants nothing.
        if (liveEvent.State == LiveEventState.Ended)
            return;

        // An existing int under the reward id means it was already granted, so each id creates its
        // story only once.
        if (Collection.TryGetInt(id, out var count))
            return;

        // A Location origin is used directly, a Story origin contributes its location, and any
        // other origin leaves the location null.
        var location = origin as Location;
        var story = origin as Story;
        if (story != null)
            location = story.Location;

        StoryManager.CreateStory(id, location);

        Collection.TrySetInt(id, 1);
    }
}
