using System.Collections.Generic;
using System.Linq;
using DriftwoodIsland.Logic;

namespace DriftwoodIsland.Data
{
    /// <summary>
    /// An explore is first discovered, then searched for parts; its slot on the map is found by
    /// its SlotId or by the slot's id being the explore's.
    /// </summary>
    public partial class Explore
    {
        public bool HasDiscover()
        {
            return Discover != null;
        }

        public bool HasSearch()
        {
            return Search != null;
        }

        public bool IsSearch()
        {
            return HasSearch() && Amount == Search.Amount;
        }

        public bool HasAvailableParts()
        {
            return HasSearch() && Search.Parts != null && Search.Parts.Any(x => !x.IsEmpty);
        }

        public void ChangeFromDiscoverToSearch()
        {
            if (!HasSearch())
            {
                return;
            }

            Amount = Search.Amount;
            Duration = Search.Duration;
            Cost = Search.Cost ?? new List<ItemAmount>();
            DynamicCost = Search.DynamicCost;
        }

        public Slot GetSlotBySlotId()
        {
            Map map = Collection.CookBook.Map;
            Slot slot = null;
            if (!map.FixedSlots.TryGetValue(SlotId, out slot))
            {
                map.DynamicSlots.TryGetValue(SlotId, out slot);
            }
            return slot;
        }

        public Slot GetSlotByOwnerId()
        {
            Map map = Collection.CookBook.Map;
            Slot slot = map.FixedSlots.Values.Concat(map.DynamicSlots.Values).FirstOrDefault(x => x != null && x.Id == Id);
            return slot ?? GetSlotBySlotId();
        }

        public bool HasSlot()
        {
            Slot slot = GetSlotBySlotId();
            return slot != null && slot.Owner == this;
        }

        /// <summary>
        /// Makes the cookbook's story storyId wait here, marking the explore new; false when there
        /// is no such story.
        /// </summary>
        public bool PlaceStory(string storyId)
        {
            Recipe recipe;
            if (!Collection.CookBook.Recipes.TryGetValue(storyId, out recipe)) return false;
            Story story = Collection.Factory.Create(recipe) as Story;
            if (story == null) return false;

            story.Location = this;
            this.AddStory(story);
            IsNew = true;
            return true;
        }
    }
}
