/*
 * A purchasable pack that grants a person, a Forage item and a Labor item, each found in
 * Collection by a serialized id. Init resolves the three in order and stops at the first one that
 * is missing or not sealed. OnPurchase and PackItems fill any still-null field with the same
 * lookup before using it. A purchase for this pack's SKU unlocks all three, refreshes the people,
 * forage and labor views, saves the settings as bought and no longer discounted, then shows a
 * toast and plays a sound.
 */
using System;
using System.Collections.Generic;
using DriftwoodIsland.Data;
using UnityEngine;
using UnityEngine.Events;
using Object = UnityEngine.Object;

namespace DriftwoodIsland.Logic
{
    [Serializable]
    public class ValuePackFiveData : ValuePackData
    {
        /// <summary>
        /// Collection ids for the three rewards; every lookup in Init, OnPurchase and PackItems
        /// reads these.
        /// </summary>
        [SerializeField] private string getCharacterId;
        [SerializeField] private string getWeaponId;
        [SerializeField] private string getMechId;

        /// <summary>
        /// Filled from Collection at runtime; a field that is still null is looked up again when
        /// OnPurchase or PackItems needs it.
        /// </summary>
        public Person person;
        public Forage weapon;
        public Labor mech;

        /// <summary>
        /// Only the sprites' names are used, as icon ids for the person and mech rows of PackItems.
        /// </summary>
        public Sprite personPackIcon;
        public Sprite mechPackIcon;

        /// <summary>
        /// With a person title T this returns T, a space, then the localized bundle word. Before
        /// the person is resolved, or when it has no title, it returns the bundle word alone.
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
            get { return Localization.Get(645); }
        }

        public override Person Person
        {
            get { return person; }
        }

        public override void Init()
        {
            base.Init();
            person = Collection.GetObject<Person>(getCharacterId);
            // Each lookup runs only if the previous item exists and is sealed, so an early return
            // leaves the later fields unassigned until OnPurchase or PackItems looks them up.
            if (person == null || !person.IsSealed())
                return;
            weapon = Collection.GetObject<Forage>(getWeaponId);
            if (weapon == null || !weapon.IsSealed())
                return;
            mech = Collection.GetObject<Labor>(getMechId);
            if (mech == null || !mech.IsSealed())
                return;
        }

        public override void OnPurchase(string sku)
        {
            // A SKU from any other pack returns at once, with nothing unlocked or saved.
            if (Sku != sku)
            {
                return;
            }

            if (person == null)
            {
                person = Collection.GetObject<Person>(getCharacterId);
            }
            person.Unlock();

            if (weapon == null)
            {
                weapon = Collection.GetObject<Forage>(getWeaponId);
            }
            weapon.Unlock();

            if (mech == null)
            {
                mech = Collection.GetObject<Labor>(getMechId);
            }
            mech.Unlock();

            // Refreshed after all three unlocks so each view shows its new item.
            Game.PeopleView.Refresh();
            Game.ForageView.Refresh();
            Game.LaborView.Refresh();

            // The bought state is saved before the toast text is built.
            settings.isBought = true;
            settings.isDiscounted = false;
            Save();

            // The localized template receives three arguments: the person title in a rich-text
            // color tag, then the weapon title and the mech title.
            string message = string.Format(Localization.Get(581),
                "<#E04349>" + person.DescriptionInfo.Title + "</color>",
                weapon.DescriptionInfo.Title,
                mech.DescriptionInfo.Title);
            ToastView.AddToastMessage(message);
            AudioController.Play("reward_collect");
        }

        public override List<PackItemData> PackItems
        {
            get
            {
                // Rows come out in a fixed order: weapon, mech, person.
                List<PackItemData> retval = new List<PackItemData>();
                if (person == null)
                {
                    person = Collection.GetObject<Person>(getCharacterId);
                }
                if (weapon == null)
                {
                    weapon = Collection.GetObject<Forage>(getWeaponId);
                }
                if (mech == null)
                {
                    mech = Collection.GetObject<Labor>(getMechId);
                }

                // Hyphens are stripped from the weapon's localized title, so "A-B" is shown as
                // "AB".
                retval.Add(new PackItemData
                {
                    title = Localization.Get(weapon.DescriptionInfo.TitleId).Replace("-", string.Empty),
                    description = null,
                    iconId = weapon.IconInfo.IconId
                });
                // The mech and person rows take their icon id from a sprite name instead of the
                // item's own icon info, and get a null icon id when that sprite is unset.
                retval.Add(new PackItemData
                {
                    title = Localization.Get(mech.DescriptionInfo.TitleId),
                    description = null,
                    iconId = mechPackIcon != null ? mechPackIcon.name : null
                });
                retval.Add(new PackItemData
                {
                    title = Localization.Get(person.DescriptionInfo.TitleId),
                    description = null,
                    iconId = personPackIcon != null ? personPackIcon.name : null
                });
                return retval;
            }
        }
    }
}
