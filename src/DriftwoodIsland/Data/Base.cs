using System;

namespace DriftwoodIsland.Data
{
    /// <summary>
    /// Lock helpers: a locked object is hidden from the game, a sealed one has never been unlocked,
    /// a blacklisted one is kept out (live events). Lock() itself is LockExtension.Lock, as the
    /// property Lock takes the name here.
    /// </summary>
    public partial class Base
    {
        /// <summary>
        /// Unlocks and counts the unlock, so Lock.Count 1 means the first one.
        /// </summary>
        public void Unlock()
        {
            if (Lock == null)
            {
                Lock = new Lock();
            }

            if (Lock.State)
            {
                Lock.State = false;
                Lock.Count++;
            }
        }

        public bool IsLocked()
        {
            return Lock != null && Lock.State;
        }

        public bool IsSealed()
        {
            return IsLocked() && Lock.Count == 0;
        }

        public void Blacklist(bool blacklisted)
        {
            if (Lock == null)
            {
                Lock = new Lock();
            }

            Lock.Blacklisted = blacklisted;
        }

        public bool IsBlacklisted()
        {
            return Lock != null && Lock.Blacklisted;
        }

        public bool IsOldEnough(TimeSpan age)
        {
            return Hourglass.ProjectedNow - CreationTime >= age;
        }
    }
}
