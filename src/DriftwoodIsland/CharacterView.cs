/*
 * A person's figure, put together from the body, head, hair and arm of their look; the arm holds
 * a tool when they have one equipped.
 */
using DriftwoodIsland.Data;
using UnityEngine;
using UnityEngine.UI;

namespace DriftwoodIsland
{
    public class CharacterView : BasicView
    {
        public LayoutElement layoutElement;

        [SerializeField]
        protected Image body;

        [SerializeField]
        protected Image head;

        [SerializeField]
        protected Image hair;

        [SerializeField]
        protected Image arm;

        protected Person person;

        public Person Person
        {
            get { return person; }
            set
            {
                person = value;
                Refresh();
            }
        }

        public override void Refresh()
        {
            // With no person or no look, all four parts are blanked and nothing else is read.
            LookInfo look = person != null ? person.LookInfo : null;
            if (look == null)
            {
                body.sprite = head.sprite = hair.sprite = arm.sprite = null;
                return;
            }

            // A tool in the equipment switches the arm to its holding sprite; a person with no
            // equipment counts as unequipped.
            bool equipped = person.Equipment != null && person.Equipment.Tool != null;
            body.sprite = Collection.GetIcon(look.BodyIconId);
            head.sprite = Collection.GetIcon(look.HeadIconId);
            hair.sprite = Collection.GetIcon(look.HairIconId);
            arm.sprite = Collection.GetIcon(equipped ? look.ArmEquipedIconId : look.ArmNotEquipedIconId);
        }

        public override void Clear()
        {
            // Clearing goes through the Person setter, so the figure is blanked too, not only the
            // field.
            Person = null;
        }
    }
}
