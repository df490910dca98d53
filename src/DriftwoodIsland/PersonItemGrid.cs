/*
 * Lays out one grid item per person; assigning People rebuilds the grid and sets each item's
 * Person.
 */
using System.Collections.Generic;
using DriftwoodIsland.Data;
using PathologicalGames;
using UnityEngine;
using UnityEngine.UI;

namespace DriftwoodIsland
{
    public class PersonItemGrid : BasicGridView<PersonItemView>
    {
        [SerializeField]
        protected bool isScrollable; 
        [SerializeField]
        protected int numOfRows;

        protected List<Person> people;

        public List<Person> People
        {
            get { return people; }
            set
            {
                people = value;
                Refresh();
            }
        }

        public override void Init()
        {
            base.Init();
        }

        public override void Refresh()
        {
            // A null People list fails here. The loop below indexes items up to people.Count, so
            // it relies on base.Refresh to provide that many items.
            totalItems = people.Count;
            base.Refresh();

            for(int i = 0; i < totalItems; ++i)
            {
                items[i].Init();
                items[i].Person = people[i];
                items[i].transform.localScale = Vector3.one;
            }

            // Only a scrollable grid with a positive row count is pinned to fixed rows; for
            // example, numOfRows 2 gives two rows. Otherwise the layout is flexible.
            if (isScrollable && numOfRows > 0)
            {
                gridLayout.constraint = GridLayoutGroup.Constraint.FixedRowCount;
                gridLayout.constraintCount = numOfRows;
            }
            else
            {
                gridLayout.constraint = GridLayoutGroup.Constraint.Flexible;
            }
        }
    }
}
