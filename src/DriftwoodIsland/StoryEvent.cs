/*
 * UnityEvent types that pass a story choice or a story interaction to listeners.
 */
using DriftwoodIsland.Data;

namespace DriftwoodIsland 
{
	public class StoryChoiceEvent : UnityEngine.Events.UnityEvent<StoryChoice >
	{
	}
	
	public class StoryInteractionEvent : UnityEngine.Events.UnityEvent<StoryInteraction>
	{
	}
}
