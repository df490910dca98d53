/*
 * Helpers on models: applying a modifier, and reading or storing an assignment's progress.
 */
using System;
using DriftwoodIsland.Data;

namespace DriftwoodIsland.Logic
{
    public static class BaseExtension
    {
        public static Change Add(Modifier modifier)
        {
            return modifier.Add();
        }

        /// <summary>
        /// How far the assignment has come by now, 0 to 1.
        /// </summary>
        public static double Progress(this Assignment assignment)
        {
            // A zero or negative length counts as done. Otherwise progress is elapsed time over
            // total, clamped to 0..1; for example, 10:00–11:00 read at 10:15 gives 0.25, and
            // before the start it gives 0.
            double total = (assignment.End - assignment.Start).TotalSeconds;
            if (total <= 0)
            {
                return 1;
            }

            double done = (Hourglass.ProjectedNow - assignment.Start).TotalSeconds / total;
            return Math.Max(0, Math.Min(1, done));
        }

        public static void Progress(this Assignment assignment, double progress)
        {
            assignment.Progress = progress;
        }
    }
}
