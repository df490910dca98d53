/*
 * Holds tunable game values and raw JSON blobs, with field defaults that match the fallbacks Load
 * passes to PlayerPrefs. Load reads them from PlayerPrefs, Save writes them back under the same
 * keys, and UpdateWithData merges a string dictionary into them and then calls Save. Load and
 * UpdateWithData each pass control to GlobalSettings first, and raise OnUpdate only after every
 * field has been assigned. Any exception is caught and logged, so a failure partway leaves the
 * fields that were already set in place and skips OnUpdate.
 */
using UnityEngine;
using UnityEngine.Events;
using System;
using System.Collections.Generic;
using System.Text;

namespace DriftwoodIsland
{
    public class GameSettings
    {
        /// <summary>
        /// Raised at the end of a successful Load or UpdateWithData, so listeners always see a full
        /// set of values.
        /// </summary>
        public UnityEvent OnUpdate = new UnityEvent();

        /// <summary>
        /// Filled from a comma-separated string, so duplicate names collapse into one entry.
        /// </summary>
        public HashSet<string> shopItemsHide = new HashSet<string>();

        public int paradropAdLimit = 10;
        public int paradropAdRewardMin = 1;
        public int paradropAdRewardMax = 3;
        public int paradropAdRewardExp = 4;
        public int rushConfirmation = 30;
        public int healHours = 2;
        public int steamEngineCost = 50;
        public int valuePackResetDays = 6;
        public int cardPackCost = 600;
        /// <summary>
        /// Kept as raw text and not parsed here; null when Load finds no stored key.
        /// </summary>
        public string gardenWinterSettingsJson;
		public string gardenSettingsJson;
        public string rewardSettingsJson;
        public string liveEventsJson;
        public void Load()
        {
            try
            {
                GlobalSettings.Load();
                // Negative stored values are clamped, e.g. -5 becomes 0; a missing key falls back
                // to the same default as the field initializer.
                paradropAdLimit         = Mathf.Max(0, PlayerPrefs.GetInt("paradropAdLimit", 10));
                paradropAdRewardMin       = Mathf.Max(0,  PlayerPrefs.GetInt("paradropAdRewardMin", 1));
                paradropAdRewardMax       = Mathf.Max(0,  PlayerPrefs.GetInt("paradropAdRewardMax", 3));
                paradropAdRewardExp       = Mathf.Max(0,  PlayerPrefs.GetInt("paradropAdRewardExp", 4));
                rushConfirmation          = Mathf.Max(0,  PlayerPrefs.GetInt("rushConfirmation", 30));
                steamEngineCost           = Mathf.Max(0,  PlayerPrefs.GetInt("steamEngineCost", 50));
                healHours                 = Mathf.Max(0,  PlayerPrefs.GetInt("healHours", 2));
                valuePackResetDays        = Mathf.Max(0,  PlayerPrefs.GetInt("valuePackResetDays", 6));
                cardPackCost              = Mathf.Max(0,  PlayerPrefs.GetInt("cardPackCost", 600));

                gardenSettingsJson        =  PlayerPrefs.GetString("gardenSettings", null);
                gardenWinterSettingsJson  =  PlayerPrefs.GetString("gardenWinterSettings", null);
                rewardSettingsJson        =  PlayerPrefs.GetString("rewardSettings", null);
                liveEventsJson            =  PlayerPrefs.GetString("liveEvents", null);
                // Cleared before refilling so names dropped from storage do not linger from an
                // earlier load.
                shopItemsHide.Clear();
                // Split always returns at least one element, so an empty stored string adds a
                // single empty entry.
                var items = PlayerPrefs.GetString("shopItemsHide", string.Empty).Split(',');
                foreach (var item in items)
                {
                    shopItemsHide.Add(item);
                }

                // Raised only after all fields are assigned; an exception above skips it.
                this.OnUpdate.Invoke();
            }
            catch (Exception e)
            {
                // Only the stack trace is logged, not the exception message.
                Log.log(this, $"Error loading GameSettings data: {e.StackTrace}");
            }
        }

        public void Save()
        {
            try
            {
                // Uses the keys Load reads, so a Save followed by a Load round-trips every field.
                PlayerPrefs.SetInt("paradropAdLimit", paradropAdLimit);
                PlayerPrefs.SetInt("paradropAdRewardMin", paradropAdRewardMin);
                PlayerPrefs.SetInt("paradropAdRewardMax", paradropAdRewardMax);
                PlayerPrefs.SetInt("paradropAdRewardExp", paradropAdRewardExp);
                PlayerPrefs.SetInt("rushConfirmation", rushConfirmation);
                PlayerPrefs.SetInt("steamEngineCost", steamEngineCost);
                PlayerPrefs.SetInt("healHours", healHours);
                PlayerPrefs.SetInt("valuePackResetDays", valuePackResetDays);
                PlayerPrefs.SetInt("cardPackCost", cardPackCost);

                PlayerPrefs.SetString("gardenSettings", gardenSettingsJson);
                PlayerPrefs.SetString("gardenWinterSettings", gardenWinterSettingsJson);
                PlayerPrefs.SetString("rewardSettings", rewardSettingsJson);
                PlayerPrefs.SetString("liveEvents", liveEventsJson);

                // The set is copied to an array for string.Join; the joined order follows HashSet
                // enumeration, which is unspecified.
                var items = new string[shopItemsHide.Count];
                var i = 0;
                foreach (var item in shopItemsHide)
                {
                    items[i++] = item;
                }
                PlayerPrefs.SetString("shopItemsHide", string.Join(",", items));

                // Flushes PlayerPrefs to disk; without it the writes may be lost if the app ends
                // abruptly.
                PlayerPrefs.Save();
            }
            catch (Exception e)
            {
                Log.log(this, $"Error saving GameSettings data: {e.StackTrace}");
            }
        }

        /// <summary>
        /// Applies only the keys present in data; an absent key or an unparsable number keeps the
        /// current value, except shopItemsHide, which is always reset.
        /// </summary>
        public void UpdateWithData(Dictionary<string, string> data)
        {
            try
            {
                string value = null;

                // GlobalSettings receives the same dictionary before any local field changes.
                GlobalSettings.ParsePlayfab(data);

                int intValue;
                // For example, "12" sets 12, "-3" sets 0, and "abc" or a missing key leaves the
                // field unchanged.
                if (data.TryGetValue("paradropAdLimit", out value) && Int32.TryParse(value, out intValue))
                {
                    this.paradropAdLimit = Mathf.Max(0, intValue);
                }

                if (data.TryGetValue("paradropAdRewardMin", out value) && Int32.TryParse(value, out intValue))
                {
                    this.paradropAdRewardMin = Mathf.Max(0, intValue);
                }

                if (data.TryGetValue("paradropAdRewardMax", out value) && Int32.TryParse(value, out intValue))
                {
                    this.paradropAdRewardMax = Mathf.Max(0, intValue);
                }

                if (data.TryGetValue("paradropAdRewardExp", out value) && Int32.TryParse(value, out intValue))
                {
                    this.paradropAdRewardExp = Mathf.Max(0, intValue);
                }

                if (data.TryGetValue("rushConfirmation", out value) && Int32.TryParse(value, out intValue))
                {
                    this.rushConfirmation = Mathf.Max(0, intValue);
                }

                if (data.TryGetValue("steamEngineCost", out value) && Int32.TryParse(value, out intValue))
                {
                    this.steamEngineCost = Mathf.Max(0, intValue);
                }

                if (data.TryGetValue("cardPackCost", out value) && Int32.TryParse(value, out intValue))
                {
                    this.cardPackCost = Mathf.Max(0, intValue);
                }

                if (data.TryGetValue("healHours", out value) && Int32.TryParse(value, out intValue))
                {
                    this.healHours = Mathf.Max(0, intValue);
                }

                if (data.TryGetValue("valuePackResetDays", out value) && Int32.TryParse(value, out intValue))
                {
                    this.valuePackResetDays = Mathf.Max(0, intValue);
                }

                // JSON values are copied without validation; a present key mapped to null sets the
                // field to null.
                if (data.TryGetValue("gardenSettings", out value))
                {
                    this.gardenSettingsJson = value;
                }

                if (data.TryGetValue("gardenWinterSettings", out value))
                {
                    this.gardenWinterSettingsJson = value;
                }

                if (data.TryGetValue("rewardSettings", out value))
                {
                    this.rewardSettingsJson = value;
                }
                if (data.TryGetValue("liveEvents", out value))
                {
                    this.liveEventsJson = value;
                }

                // Written straight to PlayerPrefs under a different key name, with no field and no
                // clamping.
                if (data.TryGetValue("localizationUpdateInterval", out value) && Int32.TryParse(value, out intValue)) 
                {
                   PlayerPrefs.SetInt("localization_update_interval", intValue);
                }
                // Cleared unconditionally, so data without shopItemsHide leaves the set empty
                // rather than keeping the old names.
                shopItemsHide.Clear();
                if (data.TryGetValue("shopItemsHide", out value) && value != null)
                {
                    var items = value.Split(new char[] { ',' });
                    foreach (var item in items)
                    {
                        shopItemsHide.Add(item);
                    }
                }

                // Persists the merged values so the next Load reproduces them.
                this.Save();

                this.OnUpdate.Invoke();
            }
            catch (Exception e)
            {
                Log.log(this, $"Error updating GameSettings data: {e.StackTrace}");
            }
        }
    }
}
