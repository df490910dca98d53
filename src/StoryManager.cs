using System.Collections.Generic;
using UnityEngine;

using DriftwoodIsland;
using DriftwoodIsland.Data;
using DriftwoodIsland.Logic;

/// <summary>
/// Runs the queued stories: each frame it opens a StoryBook for the first queued story in Progress order,
/// one at a time, hands its pages on while it has any, and destroys it once it has ended.
/// </summary>
public class StoryManager : MonoBehaviour
{
    public static StoryManager instance;
    public static StoryChoiceEvent onChoice = new StoryChoiceEvent();

    static string _lastStoryId;
    StoryBook book;

    public static string LastStoryId { get { return _lastStoryId; } }

    void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
        onChoice.RemoveAllListeners();
    }

    void Update()
    {
        if (!Game.IsReady || Collection.GameData == null) { return; }

        if (book == null)
        {
            List<Story> stories = Collection.GetStories();
            if (stories.Count == 0) { return; }

            book = new StoryBook(stories[0]);
            _lastStoryId = book.Id;
            book.Open();
        }

        if (book.HasContent) { book.Consume(); }

        if (book != null && book.IsEnded)
        {
            book.Destroy();
            book = null;
        }
    }

    /// <summary> Queues the story of the cookbook recipe id at the location; it stays with the location until it ends. </summary>
    public static void CreateStory(string id, Location location, List<Person> people = null, float progress = 1f, bool interuptable = true)
    {
        Recipe recipe = null;
        if (string.IsNullOrEmpty(id) || !Collection.CookBook.Recipes.TryGetValue(id, out recipe)) { return; }

        Story story = Collection.Factory.Create(recipe) as Story;
        if (story == null) { return; }

        story.Location = location;
        story.People = people != null ? new List<Person>(people) : new List<Person>();
        story.Progress = progress;
        story.IgnoreInterupt = !interuptable;

        if (Collection.AddStory(story.Id, story) && location != null) { location.AddStory(story); }

        AnalyticsManager.SendEvent("story_start", new Dictionary<string, object>() { { "story_id", story.Id } });
    }

    /// <summary> Stops the story's book if it is the one being read. </summary>
    public static void DestroyStory(string id)
    {
        if (instance == null || instance.book == null || instance.book.Id != id) { return; }
        instance.book.Destroy();
        instance.book = null;
    }
}
