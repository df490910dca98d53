/*
 * A pack that grants a person plus a hat and a tool from Collection, looked up by serialized ids.
 * Init resolves them in order and stops at the first one that is missing or not sealed. OnPurchase
 * looks up whatever is still null, unlocks all three regardless of the sku, refreshes the people
 * and forage views, and stores the settings as bought and undiscounted. It then shows a toast from
 * localization template 344. PackItems relies on the fields already being set.
 */
using System;
using DriftwoodIsland.Data;
using DriftwoodIsland.Logic;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace DriftwoodIsland.Logic
{
    [Serializable]
    public class ValuePackTwoData : ValuePackData
    {
        /// <summary>
        /// getCharacterId names the person, getHatId the hat and getToolId the tool.
        /// </summary>
        [SerializeField]
        private string getCharacterId;
        [SerializeField]
        private string getHatId;
        [SerializeField]
        private string getToolId;

        public Person person;
        public Forage hatForage;
        public Forage toolForage;

        public Sprite packIcon;

        /// <summary>
        /// The person's title plus the localized bundle word when a title is available, otherwise
        /// the bundle word alone.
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
            get { return Localization.Get(347); }
        }

        public override Person Person
        {
            get { return person; }
        }

        public override void Init()
        {
            base.Init();
            person = Collection.GetObject<Person>(getCharacterId);
            // Stopping here leaves the hat and tool fields empty until OnPurchase resolves them.
            if (person == null || !person.IsSealed())
                return;
            hatForage = Collection.GetObject<Forage>(getHatId);
            if (hatForage == null || !hatForage.IsSealed())
                return;
            toolForage = Collection.GetObject<Forage>(getToolId);
            if (toolForage == null || !toolForage.IsSealed())
                return;
        }

        public override void OnPurchase(string sku)
        {
            // The sku argument is not compared; each call resolves any null reward and unlocks it.
            if (person == null)
            {
                person = Collection.GetObject<Person>(getCharacterId);
            }
            person.Unlock();

            if (hatForage == null)
            {
                hatForage = Collection.GetObject<Forage>(getHatId);
            }
            hatForage.Unlock();

            if (toolForage == null)
            {
                toolForage = Collection.GetObject<Forage>(getToolId);
            }
            toolForage.Unlock();

            // Only the people and forage views are refreshed, since no Labor item is granted.
            Game.PeopleView.Refresh();
            Game.ForageView.Refresh();
           
            // The bought flag is set, the discount cleared and the result saved before the toast.
            settings.isBought = true;
            settings.isDiscounted = false;
            Save();

            // The arguments run person title in a color tag, then the tool title, then the hat
            // title.
            string message = string.Format(Localization.Get(344), 
                "<#E04349>" + person.DescriptionInfo.Title + "</color>",
                toolForage.DescriptionInfo.Title,
                hatForage.DescriptionInfo.Title);
            ToastView.AddToastMessage(message);
            AudioController.Play("reward_collect");
        }

        public override List<PackItemData> PackItems
        {
            get
            {
                // The rows run hat, tool, person, all read straight from the fields, so Init or a
                // purchase must have assigned them. The person row's icon id is packIcon's name,
                // or null.
                return new List<PackItemData>
                {
                    new PackItemData
                    {
                        title = Localization.Get(hatForage.DescriptionInfo.TitleId),
                        description = null,
                        iconId = hatForage.IconInfo.IconId
                    },
                    new PackItemData
                    {
                        title = Localization.Get(toolForage.DescriptionInfo.TitleId),
                        description = null,
                        iconId = toolForage.IconInfo.IconId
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
