using System.Collections.Generic;
using DriftwoodIsland.Logic;

namespace DriftwoodIsland.Data
{
    public partial class Item
    {
        /// <summary>
        /// Changes the item's amount as Amount.Change does (a resource's bar shows it); a change with a reason is reported to
        /// analytics by its type.
        /// </summary>
        public Change Change(Change change, ResourceChangeType type, string reason = null, string context = null)
        {
            Change moved = Amount.Change(change);
            if (this is Resource && Game.Instance != null)
            {
                Game.ResourcesView.Refresh((Resource)this);
            }

            if (reason != null)
            {
                AnalyticsManager.SendEvent("resource_" + type.ToString().ToLowerInvariant(), new Dictionary<string, object>()
                {
                    { "item_id", Id },
                    { "amount", change.current },
                    { "reason", reason },
                    { "context", context }
                });
            }

            return moved;
        }
    }
}
