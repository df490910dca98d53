using DriftwoodIsland.Data;

namespace DriftwoodIsland.Logic
{
    /// <summary>
    /// Lock() lives here, as Base's Lock property takes the name there.
    /// </summary>
    public static class LockExtension
    {
        public static void Lock(this Base obj)
        {
            if (obj.Lock == null)
            {
                obj.Lock = new Data.Lock();
            }

            obj.Lock.State = true;
        }
    }
}
