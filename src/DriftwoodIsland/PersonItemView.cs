/*
 * A person in a grid: their figure and name.
 */
using DriftwoodIsland.Data;
using TMPro;
using UnityEngine;

namespace DriftwoodIsland
{
    /// <summary>
    /// Person reads and writes the figure held by characterView, and setting it refreshes the name
    /// label. Clear sets Person to null, which runs Refresh through the setter and empties the
    /// label.
    /// </summary>
    public class PersonItemView : BasicView
    {
        [SerializeField]
        protected CharacterView characterView;

        [SerializeField]
        protected TextMeshProUGUI personName;

        public Person Person
        {
            get { return characterView.Person; }
            set
            {
                characterView.Person = value;
                Refresh();
            }
        }

        public override void Refresh()
        {
            personName.text = Person != null ? Title(Person.DescriptionInfo) : string.Empty;
        }

        public override void Clear()
        {
            Person = null;
        }
    }
}
