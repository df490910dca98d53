/*
 * Holds one pack's runtime state and persists part of it through Collection, under keys built from
 * the pack name. ReadSettings sets that name, so it must run before WriteSettings. WriteSettings
 * stores only the bought flag, the start time and the old flag.
 */
using DriftwoodIsland.Data;
using DriftwoodIsland.Logic;
using System;
using System.Globalization;

namespace DriftwoodIsland.Logic
{
    [Serializable]
    public struct ValuePackSettings
    {
        public bool isOld;
        public bool isBought;
        public bool isDiscounted;
        public DateTime start;
        public DateTime end;
        public TimeSpan duration;
        public string name;

        /// <summary>
        /// Every read marks the pack as discounted, whatever state was stored before.
        /// </summary>
        public void ReadSettings(string name)
        {
            isDiscounted = true;

            this.name = name;

            // For a name such as pack1 the keys are pack1IsBought, pack1StartTime and pack1IsOld.
            string keyIsBought = string.Format("{0}IsBought", name);
            string keyStartTime = string.Format("{0}StartTime", name);
            string keyIsOld = string.Format("{0}IsOld", name);

            int storeIsBought = 0;
            if (Collection.TryGetInt(keyIsBought, out storeIsBought))
            {
                // Only a stored 1 counts as bought; 0 or 2 both read as not bought.
                isBought = storeIsBought == 1;
            }
            else
            {
                isBought = false;
            }

            string storeStartTime = null;
            if (Collection.TryGetString(keyStartTime, out storeStartTime))
            {
                // Parsed with the current culture, the same culture WriteSettings uses to format
                // it.
                start = Convert.ToDateTime(storeStartTime, CultureInfo.CurrentCulture);
            }
            else
            {
                // With no stored start, the start becomes Hourglass.ProjectedNow and is persisted
                // on the next write.
                start = Hourglass.ProjectedNow;
            }

            int isOldInt = 0;
            if(Collection.TryGetInt(keyIsOld, out isOldInt))
            {
                // Any positive stored value counts as old. When the key is absent, isOld keeps
                // whatever value it already had.
                isOld = isOldInt > 0;
            }
        }

        public void WriteSettings()
        {
            string keyIsBought = string.Format("{0}IsBought", name);
            string keyStartTime = string.Format("{0}StartTime", name);
            string keyIsOld = string.Format("{0}IsOld", name);

            // end, duration and isDiscounted are not written.
            int storeIsBought = isBought ? 1 : 0;
            string storeStartTime = Convert.ToString(start, CultureInfo.CurrentCulture);

            Collection.TrySetInt(keyIsBought, storeIsBought);
            Collection.TrySetString(keyStartTime, storeStartTime);
            Collection.TrySetInt(keyIsOld, isOld ? 1 : 0);
        }

        public override string ToString()
        {
            // Multi-line text covering every field except isOld.
            string retval = string.Format("[ValuePackSettings]\n");
            retval += string.Format("name : {0}\n", name);
            retval += string.Format("isBought : {0}\n", isBought);
            retval += string.Format("isDisplayed: {0}\n", isDiscounted);
            retval += string.Format("start : {0}\n", start);
            retval += string.Format("end : {0}\n", end);
            retval += string.Format("duration : {0}\n", duration);

            return retval;
        }
    }
}
