/*
 * An item's change: its icon and the amount signed by Type (a gain adds, a cost takes).
 */
using DriftwoodIsland.Data;
using UnityEngine;
using UnityEngine.UI;

namespace DriftwoodIsland
{
    public class ItemModifierStatView : ChangableStatView
    {
        [SerializeField]
        protected Image icon;

        protected ItemModifier itemModifier;

        /// <summary>
        /// Chooses the sign shown: Cost shows the amount negative, any other type positive,
        /// whatever sign Current has.
        /// </summary>
        public ChangeType Type { get; set; }

        public ItemModifier ItemModifier
        {
            get { return itemModifier; }
            set
            {
                itemModifier = value;
                // Setting the modifier refreshes at once; changing Type alone does not.
                Refresh();
            }
        }

        public override void Refresh()
        {
            if (itemModifier == null)
            {
                // With no modifier, nothing is shown or changed.
                return;
            }

            // For example, Current -12 shows -12 under Cost and 12 under any other type.
            float value = Mathf.Abs(itemModifier.Current);
            change = Type == ChangeType.Cost ? -value : value;
            icon.sprite = Collection.GetIcon(itemModifier.Item);

            base.Refresh();
        }
    }
}
