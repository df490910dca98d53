/*
 * Gains gets and sets the _LegacyGains list itself, so both names always refer to one shared list.
 */
using System.Collections.Generic;

namespace DriftwoodIsland.Data
{
    public partial class LaborTracking
    {
        public List<ItemAmount> Gains
        {
            get { return _LegacyGains; }
            set { _LegacyGains = value; }
        }
    }
}
