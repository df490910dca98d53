/*
 * A pack that grants one person and two Forage items, resolved from Collection by serialized ids.
 * Init looks them up in order and stops at the first one that is missing or not sealed. OnPurchase
 * resolves any still-null reward, unlocks all three, refreshes the people and forage views, saves
 * the settings as bought and not discounted, and shows a toast. PackItems lists the two items and
 * the person, reading the fields directly.
 */
using System;
using System.Collections.Generic;
using DriftwoodIsland.Data;
using DriftwoodIsland.Logic;
using UnityEngine;

namespace DriftwoodIsland.Logic
{
    [Serializable]
    public class ValuePackFourData : ValuePackData
    {
        /// <summary>
        /// getHatId feeds toolOneForage and getToolId feeds toolTwoForage.
        /// </summary>
        [SerializeField]
        private string getCharacterId;
        [SerializeField]
        private string getHatId;
        [SerializeField]
        private string getToolId;

        public Person person;
        public Forage toolOneForage;
        public Forage toolTwoForage;

        public Sprite packIcon;

        /// <summary>
        /// Gives the person's title, a space and the localized bundle word when a title is
        /// available; otherwise just the bundle word.
        /// </summary>
        public override string BundleTitle
        {
            get
            {
                if (person != null && person.DescriptionInfo != null && person.DescriptionInfo.Title != null)
                {
                    return string.Format("{0} {1}", person.DescriptionInfo.Title, Localization.Get(BUNDLE_TRANSLATION_ID));
                }
                return string.Format("{0}", Localization.Get(BUNDLE_TRANSLATION_ID));
            }
        }

        public override string BundleDescription
        {
            get { return Localization.Get(592); }
        }

        public override Person Person
        {
            get { return person; }
        }

        public override void Init()
        {
            base.Init();
            person = Collection.GetObject<Person>(getCharacterId);
            // An early return leaves the later Forage fields unassigned; OnPurchase makes up for
            // that with its own lookups.
            if (person == null || !person.IsSealed())
                return;
            toolOneForage = Collection.GetObject<Forage>(getHatId);
            if (toolOneForage == null || !toolOneForage.IsSealed())
                return;
            toolTwoForage = Collection.GetObject<Forage>(getToolId);
            if (toolTwoForage == null || !toolTwoForage.IsSealed())
                return;
        }

        public override void OnPurchase(string sku)
        {
            // The sku argument is not compared in this override, so each call unlocks the rewards
            // and saves.
            if (person == null)
            {
                person = Collection.GetObject<Person>(getCharacterId);
            }
            person.Unlock();

            if (toolOneForage == null)
            {
                toolOneForage = Collection.GetObject<Forage>(getHatId);
            }
            toolOneForage.Unlock();

            if (toolTwoForage == null)
            {
                toolTwoForage = Collection.GetObject<Forage>(getToolId);
            }
            toolTwoForage.Unlock();

            // Only the people and forage views are refreshed, matching the two kinds of reward
            // this pack grants.
            Game.PeopleView.Refresh();
            Game.ForageView.Refresh();

            // The bought state is saved and the discount cleared before the toast is built.
            settings.isBought = true;
            settings.isDiscounted = false;
            Save();

            // The template's arguments are the person title in a color tag, then the first and
            // second item titles.
            string message = string.Format(Localization.Get(581),
                "<#E04349>" + person.DescriptionInfo.Title + "</color>",
                toolOneForage.DescriptionInfo.Title,
                toolTwoForage.DescriptionInfo.Title);
            ToastView.AddToastMessage(message);
            AudioController.Play("reward_collect");
        }

        public override List<PackItemData> PackItems
        {
            get
            {
                // No lookups happen here, so Init must already have assigned toolOneForage,
                // toolTwoForage and person. The rows are the first item, the second item, then the
                // person, whose icon id is packIcon's name or null.
                return new List<PackItemData>
                {
                    new PackItemData
                    {
                        title = Localization.Get(toolOneForage.DescriptionInfo.TitleId),
                        description = null,
                        iconId = toolOneForage.IconInfo.IconId
                    },
                    new PackItemData
                    {
                        title = Localization.Get(toolTwoForage.DescriptionInfo.TitleId),
                        description = null,
                        iconId = toolTwoForage.IconInfo.IconId
                    },
                    new PackItemData
                    {
                        title = Localization.Get(person.DescriptionInfo.TitleId),
                        description = null,
                        iconId = packIcon != null ? packIcon.name : null
                    }
                };
            }
        }
    }
}
