/*
 * Keeps a location's story list: whether any stories wait, adding without duplicates, and removing
 * by object or by id. A null location is ignored.
 */
using DriftwoodIsland.Data;

namespace DriftwoodIsland.Logic
{
    /// <summary>
    /// The stories waiting at a location; a story without a location has none to leave.
    /// </summary>
    public static class LocationExtension
    {
        public static bool HasStories(this Location location)
        {
            return location != null && location.Stories != null && location.Stories.Count > 0;
        }

        public static void AddStory(this Location location, Story story)
        {
            if (location == null || story == null)
            {
                return;
            }

            if (location.Stories == null)
            {
                // The list is created on the first add, so a location may carry a null list until
                // then.
                location.Stories = new System.Collections.Generic.List<Story>();
            }

            // Keeps each story at most once.
            if (!location.Stories.Contains(story))
            {
                location.Stories.Add(story);
            }
        }

        public static void RemoveStory(this Location location, Story story)
        {
            if (location != null && location.Stories != null)
            {
                location.Stories.Remove(story);
            }
        }

        public static void RemoveStory(this Location location, string id)
        {
            if (location != null && location.Stories != null)
            {
                // Removes every story with that id, skipping null entries.
                location.Stories.RemoveAll(x => x != null && x.Id == id);
            }
        }
    }
}
