using System;

namespace DriftwoodIsland.Data
{
    public partial class Duration
    {
        public TimeSpan Countdown()
        {
            return new TimeSpan(Days, Hours, Minutes, Seconds);
        }

        /// <summary>
        /// Stores the given time in its parts (whole seconds).
        /// </summary>
        public void Countdown(TimeSpan time)
        {
            Days = time.Days;
            Hours = time.Hours;
            Minutes = time.Minutes;
            Seconds = time.Seconds;
        }
    }
}
