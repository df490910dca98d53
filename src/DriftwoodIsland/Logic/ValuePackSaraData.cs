/*
 * Sets up a pack built around one character, found in Collection by getCharacterId during Init and
 * kept in person for BundleTitle, Person and PackItems. A purchase whose sku equals Sku grants
 * getGemsAmount gems, unlocks that character, creates getPotionAmount potions of getPotionValue,
 * and refreshes the people, forage and resource views. It then marks the settings bought and not
 * discounted, saves them, and announces the reward in a toast with a sound. PackItems returns
 * gems, potions and the character, in that order.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine.UI;
using DriftwoodIsland;
using DriftwoodIsland.Data;
using DriftwoodIsland.Logic;

namespace DriftwoodIsland.Logic
{
	[Serializable]
	public class ValuePackSaraData : ValuePackData 
	{
        public string getCharacterId;
        public int getGemsAmount;
        public int getPotionAmount;
		public int getPotionValue;
		public Sprite packIcon;

        [HideInInspector]
        public Person person;

		public override string BundleTitle
		{
			get
			{
				// Without a resolved character or title, only the localized bundle word is shown.
				if (person != null && person.DescriptionInfo != null && person.DescriptionInfo.Title != null)
				{
                    return string.Format("{0} {1}", person.DescriptionInfo.Title, Localization.Get(BUNDLE_TRANSLATION_ID));
				}
                return string.Format("{0}", Localization.Get(BUNDLE_TRANSLATION_ID));
			}
		}

		public override string BundleDescription
		{
			get
			{
				return Localization.Get(346);
			}
		}

		public override Person Person
		{
			get
			{
				return person;
			}
		}

		public override void Init()
		{
			base.Init();

			person = Collection.GetObject<Person>(getCharacterId);
            if (person == null || !person.IsSealed())
				return;

		}

		public override void OnPurchase(string sku)
		{
            // A purchase of any other sku leaves this pack's state unchanged.
            if (sku != Sku)
                return;

			var gems = Collection.GetObject<Resource>("resource_gem");
                
			gems.Change(new Change() { current = getGemsAmount }, ResourceChangeType.Buy, "ValuePack purchase", null);

			// Looks the character up when person is still unset, because both the unlock and the
			// toast below read it.
			if (person == null)
			{
                person = Collection.GetObject<Person>(getCharacterId);
			}
			person.Unlock();
			BuffHelper.GenerateBuyerPackPotion(getPotionValue, getPotionAmount);
            Game.PeopleView.Refresh();
            Game.ForageView.Refresh();
            Game.ResourcesView.Refresh();

            settings.isBought = true;
            settings.isDiscounted = false;
            Save();

			#region toastmessage
			// Format arguments: the title wrapped in a color tag, then the gem count, then the
			// potion count.
			string toastMessage = string.Format(Localization.Get(742), 
				                      "<#E04349>" + person.DescriptionInfo.Title + "</color>",
				                      getGemsAmount,
				                      getPotionAmount);

            ToastView.AddToastMessage(toastMessage, 2.5f);
           
			#endregion

            AudioController.Play("reward_collect");
				
		}

		#region implemented abstract members of ValuePackData

		/// <summary>
		/// Builds a new list on each read; the character entry reads person, so it expects Init or
		/// a purchase to have resolved it.
		/// </summary>
		public override List<PackItemData> PackItems
		{
			get
			{
				return new List<PackItemData>() 
				{
					new PackItemData()
					{
						title = Localization.Get(Collection.GetObject<Resource>("resource_gem").DescriptionInfo.TitleId),
						description = getGemsAmount.ToString(),
						iconId = "gems_bucket"
					},
					new PackItemData()
					{
						title = Localization.Get(154),
						description = getPotionAmount.ToString(),
						iconId = "consumables_potion_red"
					},
					new PackItemData()
					{
						title = Localization.Get(person.DescriptionInfo.TitleId),
						description = null,
						iconId = packIcon != null ? packIcon.name : null
					}
                };
			} 
		}

        #endregion
	}
}
