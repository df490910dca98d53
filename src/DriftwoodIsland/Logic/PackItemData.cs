using System;

namespace DriftwoodIsland.Logic
{
    /// <summary>
    /// One line of a value pack's contents: a name, an amount (or null) and an icon id.
    /// </summary>
    [Serializable]
    public class PackItemData
    {
        public string title;
        public string description;
        public string iconId;
    }
}
