using System;
using DriftwoodIsland.Logic;

namespace DriftwoodIsland.Data
{
    public partial class Rehab
    {
        /// <summary>
        /// The time left of the healing under way, else of a whole one.
        /// </summary>
        public TimeSpan ProjectedCountdown()
        {
            if (!IsBusyWorking())
            {
                return this.Duration();
            }

            TimeSpan left = Assignment.End - Hourglass.ProjectedNow;
            return left > TimeSpan.Zero ? left : TimeSpan.Zero;
        }

        public TimeSpan ProjectedDuration()
        {
            return IsBusyWorking() ? Assignment.End - Assignment.Start : this.Duration();
        }
    }
}
