/*
 * A person's card in the people stack: their figure, name and energy. Pressing, dragging and
 * releasing the card go to the PeopleView; while dragged the card shows the location it would
 * be dropped on.
 */
using DriftwoodIsland.Data;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

namespace DriftwoodIsland
{
    /// <summary>
    /// PeopleView does all pointer handling; this card only forwards its events together with
    /// itself as the sender.
    /// </summary>
    public class PersonView : BasicView, IPointerDownHandler, IDragHandler, IPointerUpHandler
    {
        /// <summary>
        /// Public and never used in this class.
        /// </summary>
        public Vector3 dragVelocity;

        [SerializeField]
        protected CharacterView characterView;

        [SerializeField]
        protected TextMeshProUGUI personName;

        [SerializeField]
        protected TextMeshProUGUI dropTitle;

        [SerializeField]
        protected EnergyView energyView;

        /// <summary>
        /// Not serialized, so it has to be assigned in code before any pointer event reaches the
        /// card.
        /// </summary>
        [System.NonSerialized]
        public PeopleView peopleView;

        public CharacterView CharacterView { get { return characterView; } }

        public Person Person
        {
            get { return characterView.Person; }
            set
            {
                // Setting the person redraws the name and energy at once through Refresh.
                characterView.Person = value;
                Refresh();
            }
        }

        public override void Refresh()
        {
            Person person = characterView.Person;
            personName.text = person != null ? Title(person.DescriptionInfo) : string.Empty;
            // Energy is pushed only when there is a person. With a null person, the EnergyView
            // keeps whatever it showed last.
            if (person != null)
            {
                energyView.SetEnergy(person.Energy);
            }
        }

        public void SetPotentialDrop(Location location)
        {
            // Passing null clears the drop caption, for example once the card is no longer over a
            // location.
            dropTitle.text = location != null ? Title(location.DescriptionInfo) : string.Empty;
        }

        public void OnPointerDown(PointerEventData data)
        {
            // Passing this lets PeopleView tell which card in the stack was pressed.
            peopleView.OnDown(data, this);
        }

        public void OnDrag(PointerEventData data)
        {
            peopleView.OnDrag(data, this);
        }

        public void OnPointerUp(PointerEventData data)
        {
            peopleView.OnUp(data, this);
        }
    }
}
