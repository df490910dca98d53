using System;
using System.Collections.Generic;
using UnityEngine;
using PathologicalGames;
using DriftwoodIsland.Data;
using DriftwoodIsland.Logic;
using TinkerIsland.Game.Garden;

namespace DriftwoodIsland
{
	/// <summary>
	/// Turns the garden's rewards into the game's: a bird (a person for the bird labors) or essence, and
	/// the view that the garden shows for it.
	/// </summary>
	public static class GardenHelper
	{
		static readonly int[] essenceByRarity = { 5, 15, 50 };
		static readonly SkillType[] birdSkills = { SkillType.Explore, SkillType.Forage, SkillType.Build, SkillType.Fight };

		public static CardInfo GetCard(GardenRewardType type, GardenRewardRarity rarity)
		{
			CardInfo card = new CardInfo();
			card.cardType = type == GardenRewardType.Bird ? CardType.Bird : CardType.Essence;
			card.rarity = (RarityType)(int)rarity;
			card.amount = card.cardType == CardType.Essence ? essenceByRarity[(int)rarity] : 1;
			return card;
		}

		/// <summary> Gives the card's reward; returns the new bird or the essence resource. </summary>
		public static object OpenCardFromPlay(CardInfo card)
		{
			if (card.cardType == CardType.Bird)
			{
				Bird bird = GenerateBird(birdSkills[UnityEngine.Random.Range(0, birdSkills.Length)], card.rarity);
				Collection.AddObject(bird);
				return bird;
			}

			Resource essence = Collection.GetObject<Resource>("resource_essence");
			essence.Change(new Change() { current = card.amount }, ResourceChangeType.Gain, "garden");
			if (essence.IsLocked()) essence.Unlock();
			return essence;
		}

		/// <summary> A view of the reward from the views pool: the bird's character, or the essence. </summary>
		public static GameObject GetCardView(object data, CardInfo card, Transform parent)
		{
			Bird bird = data as Bird;
			if (bird != null)
			{
				CharacterView character = PoolManager.Pools["views"].Spawn("CharacterView", parent).GetComponent<CharacterView>();
				character.Init();
				character.Person = bird;
				return character.gameObject;
			}

			ResourceView resource = PoolManager.Pools["views"].Spawn("ResourceView", parent).GetComponent<ResourceView>();
			resource.Init();
			resource.Model = data as Item;
			resource.Refresh();
			return resource.gameObject;
		}

		/// <summary> A new bird of the skill, stronger by rarity; not yet added to the collection. </summary>
		public static Bird GenerateBird(SkillType skill, RarityType rarity)
		{
			int level = (int)rarity + 1;

			Bird bird = new Bird();
			bird.Id = string.Format("bird_{0}", Guid.NewGuid());
			bird.Group = Person.GROUP;
			bird.Lock = new Lock();
			bird.IsNew = true;
			bird.CreationTime = Hourglass.ProjectedNow;
			bird.Memory = new List<string>();
			bird.Type = skill;
			bird.Rarity = rarity;

			bird.DescriptionInfo = new DescriptionInfo();
			bird.DescriptionInfo.Title = string.Format("{0} {1}", rarity, skill);
			bird.IconInfo = new IconInfo();
			bird.IconInfo.IconId = string.Format("bird_{0}_{1}", skill, rarity).ToLower();
			bird.IconInfo.GroupIconId = "icons_person";

			bird.Energy = new Energy();
			bird.Energy.Max = 50 * level;
			bird.Energy.RawCurrent = bird.Energy.Max;

			Skill birdSkill = new Skill();
			birdSkill.Type = skill;
			birdSkill.Max = 5 * level;
			birdSkill.RawCurrent = 2 * level;
			bird.Skills = new List<Skill>() { birdSkill };

			bird.Unlock();
			return bird;
		}
	}
}
