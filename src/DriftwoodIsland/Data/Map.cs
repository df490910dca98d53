using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DriftwoodIsland.Data
{
    public partial class Map
    {
        /// <summary>
        /// The slots without an owner within the distance of the target's position.
        /// </summary>
        public List<Slot> GetFreeSlotsAroundTarget(Slot target, float distance)
        {
            Vector2 position = new Vector2(target.PosX, target.PosY);
            return FixedSlots.Values.Concat(DynamicSlots.Values).Where(slot =>
                slot != null && slot != target && slot.Owner == null &&
                Vector2.Distance(position, new Vector2(slot.PosX, slot.PosY)) <= distance).ToList();
        }
    }
}
