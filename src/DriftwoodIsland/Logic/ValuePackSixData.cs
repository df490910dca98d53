/*
 * A pack that grants one Labor item and two Forage items, plus a Person that is only displayed.
 * Init looks the items up by serialized id in the order labor, wig, weapon and stops at the first
 * one that is missing or not sealed. The person is assigned only when all three pass. OnPurchase
 * resolves any still-null item, unlocks all three, refreshes the people, forage and labor views,
 * saves the settings as bought and not discounted, and shows a toast.
 */
using System;
using System.Collections.Generic;
using DriftwoodIsland.Data;
using DriftwoodIsland.Logic;
using UnityEngine;

namespace DriftwoodIsland.Logic
{
    [Serializable]
    public class ValuePackSixData : ValuePackData
    {
        [SerializeField] private string getLaborId;
        [SerializeField] private string getWigId;
        [SerializeField] private string getWeaponId;
        [SerializeField] private string getPersonId;

        public Labor labor;
        public Forage wig;
        public Forage weapon;

        public Sprite packIcon;
        /// <summary>
        /// Private and set only by Init, so the Person property and the person row of PackItems
        /// depend on Init having reached its last step.
        /// </summary>
        private Person person;

        /// <summary>
        /// A fixed title, built from two localized entries.
        /// </summary>
        public override string BundleTitle
        {
            get { return string.Format("{0} {1}", Localization.Get(659), Localization.Get(BUNDLE_TRANSLATION_ID)); }
        }

        public override string BundleDescription
        {
            get { return Localization.Get(658); }
        }

        public override Person Person
        {
            get { return person; }
        }

        public override void Init()
        {
            base.Init();
            labor = Collection.GetObject<Labor>(getLaborId);
            if (labor == null || !labor.IsSealed())
                return;
            wig = Collection.GetObject<Forage>(getWigId);
            if (wig == null || !wig.IsSealed())
                return;
            weapon = Collection.GetObject<Forage>(getWeaponId);
            if (weapon == null || !weapon.IsSealed())
                return;
            // Reached only when labor, wig and weapon were all found and sealed.
            person = Collection.GetObject<Mech>(getPersonId);
        }

        public override void OnPurchase(string sku)
        {
            // Any item Init did not assign is looked up here. The unlock order is labor, weapon,
            // wig.
            if (labor == null)
            {
                labor = Collection.GetObject<Labor>(getLaborId);
            }
            labor.Unlock();

            if (weapon == null)
            {
                weapon = Collection.GetObject<Forage>(getWeaponId);
            }
            weapon.Unlock();

            if (wig == null)
            {
                wig = Collection.GetObject<Forage>(getWigId);
            }
            wig.Unlock();

            Game.PeopleView.Refresh();
            Game.ForageView.Refresh();
            Game.LaborView.Refresh();

            // The bought state is saved before the toast.
            settings.isBought = true;
            settings.isDiscounted = false;
            Save();

            // The labor title comes first in a color tag, followed by the wig title and the weapon
            // title.
            string message = string.Format(Localization.Get(581),
                string.Format("<#E04349>{0}</color>", labor.DescriptionInfo.Title),
                wig.DescriptionInfo.Title,
                weapon.DescriptionInfo.Title);
            ToastView.AddToastMessage(message);
            AudioController.Play("reward_collect");
        }

        public override List<PackItemData> PackItems
        {
            get
            {
                // Rows are the weapon with hyphens removed from its title, then the wig, then the
                // person. The person row uses packIcon's name as its icon id, or null.
                return new List<PackItemData>
                {
                    new PackItemData
                    {
                        title = Localization.Get(weapon.DescriptionInfo.TitleId).Replace("-", string.Empty),
                        description = null,
                        iconId = weapon.IconInfo.IconId
                    },
                    new PackItemData
                    {
                        title = Localization.Get(wig.DescriptionInfo.TitleId),
                        description = null,
                        iconId = wig.IconInfo.IconId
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
