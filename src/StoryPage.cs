using System.Collections.Generic;
using DriftwoodIsland.Data;

public class StoryPageEvent : UnityEngine.Events.UnityEvent<StoryPage> { }

/// <summary> One entry of a story in the logbook: a text with its picture, or the choices. </summary>
public class StoryPage
{
    public StoryPageType type;
    public Base owner;
    public Location location;
    public string text;
    public string imageId;
    public string personId;
    public List<StoryChoice> choices;
}
