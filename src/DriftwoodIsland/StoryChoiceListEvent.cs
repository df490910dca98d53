/*
 * Declares a Unity event type whose listeners receive a list of story choices.
 */
using System.Collections.Generic;
using UnityEngine.Events;

namespace DriftwoodIsland {
    public class StoryChoiceListEvent : UnityEvent<List<StoryChoice>> { }
}
