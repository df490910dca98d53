/*
 * Runs a three-round betting mini-game at one location by building stories from XML recipe
 * templates and reacting to the player's choices in them. Create or Load fills the shared
 * BetPartData. TriggerStory then builds a start, outcome or ending story depending on how many
 * bets are won and whether a challenger is pending. OnChoice is registered in the constructor; it
 * records the picked challenger, advances the win count and reports each step through onComplete.
 * Destroy unregisters the listener and removes the three generated story ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

using DriftwoodIsland;
using DriftwoodIsland.Data;
using DriftwoodIsland.Logic;

using UnityEngine;

/// <summary>
/// Saved bet state. challenger is the contestant id of the pending bet and is null or empty when
/// there is none. count is the number of bets won, and templates holds the recipe id drawn for each
/// round.
/// </summary>
[Serializable]
public class BetPartData
{
	public string challenger;
	public int tier;
	public int count;
	public List<string> templates = new List<string>();
}

public class BetChallenge
{
	private const string BET_META = "pirateBet";
	private const int MAX_BETS = 3;

	private ChallengeType challengeType = ChallengeType.BET;
	public PirateEvent onComplete = new PirateEvent();
	private BetPartData _data;
	private Location origin;

	/// <summary>
	/// Indexed by tier, so tier must be 0, 1 or 2.
	/// </summary>
	List<double> tierMultiplier = new List<double>(){1, 1.25, 1.5};

	Dictionary<string, double> betResourceCosts = new Dictionary<string, double>(){ {"resource_food", -.30 }, {"resource_rope", -.27 }, {"resource_wood", -.24 }, {"resource_metal", -.09 }, { "resource_coal", -.06 }, {"resource_stone", -.15 }};

	public BetChallenge(Location origin)
	{
		this.origin = origin;
		StoryManager.onChoice.AddListener(OnChoice);
	}

	/// <summary>
	/// Ignores any choice whose content has no "origin" Story at this challenge's location. A
	/// "choice" meta stores the contestant id and builds the outcome story at once. For a "result"
	/// meta, "win" advances count and clears the challenger, "lose" only clears it, and "complete"
	/// is the only case that reports true. Exceptions are logged, not rethrown.
	/// </summary>
	private void OnChoice(StoryChoice choice)
	{
		object storyObject;
		Story storyCheck = null;
		var content = choice.content as Dictionary<string, object>;
		if(content != null && content.TryGetValue("origin", out storyObject))
		{
			storyCheck = storyObject as Story;
		}

		if(storyCheck == null)
		{
			return;
		}

		if(origin == null || origin != storyCheck.Location)
		{
			return;
		}

		if(content != null && content.ContainsKey("meta"))
		{
			try
			{
				var betComponent = choice.GetMeta(BET_META);

				if(betComponent != null)
				{
					var betComponentDict = betComponent as Dictionary<string, object>;
					object betType = null;
					if(betComponentDict.TryGetValue("type", out betType))
					{
						switch(betType as string)
						{
						case "choice":
							object idComponent;
							if(betComponentDict.TryGetValue("id", out idComponent))
							{
								string id = idComponent as string;
								_data.challenger = id;
								onComplete.Invoke(challengeType, false);
								CreateOutcomeStory(storyCheck.Location, storyCheck.People, _data.challenger);
							}
							return;
						case "result":
							if(betComponentDict.TryGetValue("id", out idComponent))
							{
								switch(idComponent as string)
								{
								case "win":
									// Read before the increment, so champion is the template of
									// the round just won. With count 2, templates[2] is taken and
									// count becomes 3, which reaches MAX_BETS and builds the
									// ending.
									string champion = _data.templates[_data.count];
									_data.count ++;
									_data.challenger = null;
									onComplete.Invoke(challengeType, false);
									if(_data.count >= MAX_BETS)
									{
										CreateEndingStory(champion, storyCheck.Location, storyCheck.People);

										AnalyticsManager.SendEvent("story_end", new Dictionary<string, object>()
										{
											{ "story_id", string.Format("pirate_betting_challenge_{0}", _data.tier + 1) },
											{ "choice_count", -1 },
											{ "time", -1 },
										});
									}
									break;
								case "lose":
									_data.challenger = null;
									onComplete.Invoke(challengeType, false);
									break;
								case "complete":
									onComplete.Invoke(challengeType, true);
									break;
								}
							}
							return;
						// An unknown type still reports an unfinished step, as does a meta block
						// with no type key.
						default:
							onComplete.Invoke(challengeType, false);
							return;
						}
					}
					onComplete.Invoke(challengeType, false);
				}
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}
	}

	/// <summary>
	/// Draws MAX_BETS ids without replacement from a pool that refills from templateIds once it is
	/// empty, so an id repeats only after every id has been used. With ids a and b, rounds one and
	/// two get a and b in random order, and round three repeats one of them.
	/// </summary>
	public BetPartData Create(int tier, List<string> templateIds)
	{
		_data = new BetPartData();

		List<string> tempIdList = new List<string>();
		_data.templates = new List<string>();
		_data.count = 0;

		while(_data.templates.Count < MAX_BETS)
		{
			if(tempIdList.Count == 0)
			{
				tempIdList = new List<string>(templateIds);
			}

			int idIndex = UnityEngine.Random.Range(0, tempIdList.Count);
			string id = tempIdList[idIndex];
			tempIdList.RemoveAt(idIndex);
			_data.templates.Add(id);
		}

		_data.tier = tier;

		return _data;
	}

	public BetPartData Save()
	{
		return _data;
	}

	public void Load(BetPartData data)
	{
		_data = data;
	}

	/// <summary>
	/// Throws when the cookbook has no such id; XmlResolver is null, so the parser resolves no
	/// external resources.
	/// </summary>
	XmlDocument LoadTemplate(string templateId)
	{
		XmlDocument template = new XmlDocument();
		template.XmlResolver = null;
		Recipe recipe;

		if(!Collection.CookBook.Recipes.TryGetValue(templateId, out recipe))
		{
			throw new Exception("The bet template does not exist");
		}

		template.LoadXml(recipe.Content);
		return template;
	}

	/// <summary>
	/// Texts in the "info" story are localized, with an i18n attribute parsed as a key, and
	/// "{tokens}" is replaced with the win count. Each contestant's description and choice are then
	/// moved in ahead of the info story's existing choice.
	/// </summary>
	void CreateStartStory(Location location, List<Person> people)
	{
		// Clamped to the last template so that a count past the list still loads a round.
		XmlDocument template = LoadTemplate(_data.templates[Mathf.Min(_data.count, _data.templates.Count - 1)]);

		var recipeNode = template.SelectSingleNode("//intro/story");
		var contestantsNodeList = template.SelectNodes("//contestants/contestant");

		XmlNode activeStoryNode = template.SelectSingleNode("//story[@id=\"info\"]");
		XmlNodeList descriptionsList = activeStoryNode.SelectNodes(".//description");
		foreach(XmlNode descriptionNode in descriptionsList)
		{
			int desc;
			string description;

			if(descriptionNode != null && descriptionNode.Attributes["i18n"] != null)
			{
				int.TryParse(descriptionNode.Attributes["i18n"].Value, out desc);
				description = Localization.Get(desc);
				descriptionNode.Attributes.RemoveAll();
			}
			else
			{
				description = descriptionNode.InnerText;
			}

			descriptionNode.InnerText = description.Replace("{tokens}", _data.count.ToString());
		}

		XmlNode endingChoiceNode = activeStoryNode.SelectSingleNode("./choice");

		foreach(XmlNode contestant in contestantsNodeList)
		{
			XmlNode contestantInfo = contestant.SelectSingleNode("./info/description");
			activeStoryNode.InsertBefore(contestantInfo, endingChoiceNode);
		}

		foreach(XmlNode contestant in contestantsNodeList)
		{
			XmlNode contestantChoice = contestant.SelectSingleNode("./choice");
			XmlNodeList choiceResourcesList = contestantChoice.SelectNodes("./cost/itemModifier");
			// A fresh copy for each contestant keeps resources distinct within one contestant's
			// costs, though different contestants may share them. Example: food at tier 2 gives
			// -0.30 × 1.5 = -0.45 as percentMax.
			Dictionary<string, double> betCostResourcesList = new Dictionary<string, double>(betResourceCosts);

			foreach(XmlNode resourceNode in choiceResourcesList)
			{
				int rand = UnityEngine.Random.Range(0, betCostResourcesList.Count);
				KeyValuePair<string, double> resource = betCostResourcesList.ElementAt(rand);
				betCostResourcesList.Remove(resource.Key);
				resourceNode.Attributes["percentMax"].Value = (resource.Value * tierMultiplier[_data.tier]).ToString();
				resourceNode.Attributes["id"].Value = resource.Key;
			}

			activeStoryNode.InsertBefore(contestantChoice, endingChoiceNode);
		}

		Recipe recipe = new Recipe();
		recipe.Group = "story";
		recipe.Content = Collection.Factory.CreateXmlString(recipeNode);
		recipe.Id = "story_pirate_bet_start";

		Base created = Collection.Factory.Create(recipe);
		if(created != null)
		{
			var story = created as Story;
			story.Generated = "Bet";
			story.Location = origin;
			story.Progress = 0.50f;
			story.People = people;
			story.Id = recipe.Id;
			location.AddStory(story);
			Collection.AddStory(story.Id, story);
		}
	}

	/// <summary>
	/// Rolls 0 to 99 against the contestant's winChance. A missing attribute keeps 100, so the bet
	/// always wins. An unparsable one makes TryParse set 0, so it always loses. A value of 30 wins
	/// 30 rolls out of 100.
	/// </summary>
	void CreateOutcomeStory(Location location, List<Person> people, string challangerId)
	{
		XmlDocument template = LoadTemplate(_data.templates[Mathf.Min(_data.count, _data.templates.Count - 1)]);

		XmlNode recipeNode = null;
		XmlNode challanger = template.SelectSingleNode(string.Format("//contestants/contestant[@id=\"{0}\"]", challangerId));
		int winChance = 100;

		if(challanger != null && challanger.Attributes != null)
		{
			XmlNode winChanceNode = challanger.Attributes.GetNamedItem("winChance");
			if(winChanceNode != null)
			{
				int.TryParse(winChanceNode.Value, out winChance);
			}
		}

		int random = UnityEngine.Random.Range(0, 100);
		if(random < winChance)
		{
			recipeNode = challanger.SelectSingleNode(string.Format("./win/story", challangerId));
		}
		else
		{
			recipeNode = challanger.SelectSingleNode(string.Format("./lose/story", challangerId));
		}

		Recipe recipe = new Recipe();
		recipe.Group = "story";
		recipe.Content = Collection.Factory.CreateXmlString(recipeNode);
		recipe.Id = "story_pirate_bet_outcome";

		Base created = Collection.Factory.Create(recipe);
		if(created != null)
		{
			var story = created as Story;
			story.Generated = "Bet";
			story.Location = origin;
			story.Progress = 1.0f;
			story.People = people;
			story.Id = recipe.Id;
			location.AddStory(story);
			Collection.AddStory(story.Id, story);
		}
	}

	/// <summary>
	/// Takes an explicit template id because OnChoice passes the champion's template after count
	/// has moved past it.
	/// </summary>
	void CreateEndingStory(string template, Location location, List<Person> people)
	{
		XmlDocument templateToLoad = LoadTemplate(template);

		XmlNode recipeNode = templateToLoad.SelectSingleNode("//ending/story");

		Recipe recipe = new Recipe();
		recipe.Group = "story";
		recipe.Content = Collection.Factory.CreateXmlString(recipeNode);
		recipe.Id = "story_pirate_bet_ending";

		Base created = Collection.Factory.Create(recipe);
		if(created != null)
		{
			var story = created as Story;
			story.Generated = "Bet";
			story.Location = origin;
			story.Progress = 2f;
			story.People = people;
			story.Id = recipe.Id;
			location.AddStory(story);
			Collection.AddStory(story.Id, story);
		}
	}

	/// <summary>
	/// Chooses from saved state: the ending once all rounds are won, a start story when no
	/// challenger is pending, and otherwise the outcome of the pending bet.
	/// </summary>
	public void TriggerStory(Location location, List<Person> people)
	{
		if(_data.count >= _data.templates.Count)
		{
			CreateEndingStory(_data.templates[_data.templates.Count - 1], location, people);
		}
		else if(string.IsNullOrEmpty(_data.challenger))
		{
			CreateStartStory(location, people);
		}
		else
		{
			CreateOutcomeStory(location, people, _data.challenger);
		}
	}

	/// <summary>
	/// The listener is removed even when no data was ever set; only with data are the fixed story
	/// ids cleared from the collection, the origin and the story manager.
	/// </summary>
	public void Destroy()
	{
		StoryManager.onChoice.RemoveListener(OnChoice);
		if(_data == null)
		{
			return;
		}

		Collection.RemoveStory("story_pirate_bet_outcome");
		origin.RemoveStory("story_pirate_bet_outcome");
		StoryManager.DestroyStory("story_pirate_bet_outcome");
		Collection.RemoveStory("story_pirate_bet_start");
		origin.RemoveStory("story_pirate_bet_start");
		StoryManager.DestroyStory("story_pirate_bet_start");
		Collection.RemoveStory("story_pirate_bet_ending");
		origin.RemoveStory("story_pirate_bet_ending");
		StoryManager.DestroyStory("story_pirate_bet_ending");
	}
}
