using System;
using DriftwoodIsland.Data;

namespace DriftwoodIsland.Logic
{
    public static class DurationExtension
    {
        /// <summary>
        /// How long a job at the location takes.
        /// </summary>
        public static TimeSpan Duration(this Location location)
        {
            return location != null && location.Duration != null ? location.Duration.Countdown() : TimeSpan.Zero;
        }
    }
}
