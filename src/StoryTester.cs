/*
 * Debug panel that, when its button is clicked, sends the first person in the people view to the
 * location id typed in a field. With a story id it creates that story there. Without one it
 * unlocks the location, queues the person as work, sends and rushes it, and refreshes the people
 * and explore views.
 */
using UnityEngine;
using UnityEngine.UI;
using DriftwoodIsland;
using DriftwoodIsland.Data;
using DriftwoodIsland.Logic;
using System.Collections.Generic;


public class StoryTester : MonoBehaviour
{
	[SerializeField] protected InputField locationInputField;
	[SerializeField] protected InputField storyInputField;
	[SerializeField] protected Button startButton;

	void Awake()
	{
		startButton.onClick.AddListener(OnClick);
	}

	void Start ()
	{
		
	}

	void OnClick()
	{
		var storyId = storyInputField.text;
		var locationId = locationInputField.text;
		// With no location id or no people, the click does nothing.
		if(string.IsNullOrEmpty(locationId))
			return;

		if(Game.PeopleView.Group.Count == 0)
			return;

		// use first person
		var people = new List<Person>{ Game.PeopleView.Group.Get(0) };
		var location = Collection.GetObject<Location>(locationId);
		if(!string.IsNullOrEmpty(storyId))
		{
			StoryManager.CreateStory(storyId, location, people, 1f, false);
		}
		else
		{
			// work
			location.Unlock();

			// Work is queued for each person first, so that SendAll dispatches it before the
			// location is rushed.
			foreach(var person in people)
			{
				Work.Add(location, person);
			}

			Work.SendAll();
			Work.Rush(location);

			Game.PeopleView.Refresh();
			Game.ExploreView.Refresh();
		}
	}
		
	// Update is called once per frame
	void Update ()
	{
		
	}
}
