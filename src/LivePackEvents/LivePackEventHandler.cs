/*
 * Static helpers that report live-pack activity to PlayFab. Impression and click events are
 * written as player events whose names embed the banner and button ids. A statistic change goes
 * through ChangePlayerStatistic, which fetches the player's statistics and passes them to
 * IncreasePlayerStatistic. That method adds the current value only in "increse" mode, sends the
 * update, and on success copies the value into PlayerPrefs only in "set" mode. Purchase recency is
 * kept in both PlayerPrefs and Collection: PlayerPrefs is read first, with Collection as the
 * fallback.
 */
using System;
using System.Collections.Generic;
using DriftwoodIsland;
using DriftwoodIsland.Data;
using DriftwoodIsland.Logic;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;

namespace LivePackEvents
{
    public static class LivePackEventHandler
    {
        public static void SendImpressionEvent(string bannerId, string buttonId)
        {
            // For banner "b1" and button "buy" the event is named "livepackImpression_b1_buy". All
            // callbacks are null, so the result is not observed.
            PlayFabClientAPI.WritePlayerEvent(new WriteClientPlayerEventRequest { EventName = "livepackImpression_" + bannerId + "_" + buttonId }, null, null, null, null);
        }

        public static void SendClickEvent(string bannerId, string buttonId)
        {
            PlayFabClientAPI.WritePlayerEvent(new WriteClientPlayerEventRequest { EventName = "livepackClick_" + bannerId + "_" + buttonId }, null, null, null, null);
        }

        private static void IncreasePlayerStatistic(string name, int value, GetPlayerStatisticsResult result, string typeOfValue)
        {
            if (result == null)
            {
                Debug.Log("result is null");
                return;
            }

            // The existing value is added only in mode "increse", spelled exactly so; with 3
            // stored and 2 passed it sends 5. Any other mode, including "set" and "set_1", sends
            // value unchanged.
            foreach (StatisticValue statistic in result.Statistics)
            {
                if (statistic.StatisticName == name && typeOfValue == "increse")
                {
                    value += statistic.Value;
                }
            }

            UpdatePlayerStatisticsRequest request = new UpdatePlayerStatisticsRequest();
            request.Statistics = new List<StatisticUpdate>
                {
                    new StatisticUpdate
                    {
                        StatisticName = name,
                        Value = value
                    }
                };
            PlayFabClientAPI.UpdatePlayerStatistics(request, delegate (UpdatePlayerStatisticsResult res)
            {
                // The lambda captures value after the summation, so the local copy matches what
                // was sent.
                SaveLocally(typeOfValue, value, name);
            }, null, null, null);
        }

        private static void SaveLocally(string typeOfValue, int value, string name)
        {
            // Only the exact mode "set" writes to PlayerPrefs; the "set_1" calls from the purchase
            // methods skip the local save.
            if (typeOfValue == "set")
            {
                PlayerPrefs.SetInt(name, value);
            }
        }

        public static void ChangePlayerStatistic(string name, int value, string typeOfValue)
        {
            // The error callback is null, so if the fetch fails no statistic update is sent.
            PlayFabClientAPI.GetPlayerStatistics(new GetPlayerStatisticsRequest(), delegate(GetPlayerStatisticsResult result)
            {
                IncreasePlayerStatistic(name, value, result, typeOfValue);
            }, null, null, null);
        }

        public static void CheckDaysSincePurchased()
        {
            string dateString = PlayerPrefs.GetString("lastPurchaseDate", null);
            if (string.IsNullOrEmpty(dateString))
            {
                Collection.TryGetString("lastPurchaseDate", out dateString);
            }
            if (!string.IsNullOrEmpty(dateString))
            {
                // -1 marks "not stored in PlayerPrefs", which triggers the Collection fallback; if
                // neither holds a value, the count stays below zero and nothing is sent.
                int daysSincePurchase = PlayerPrefs.GetInt("daysSincePurchase", -1);
                if (daysSincePurchase == -1)
                {
                    Collection.TryGetInt("daysSincePurchase", out daysSincePurchase);
                }
                if (daysSincePurchase >= 0) // 0 is just purchased today
                {
                    DateTime lastDate = Hourglass.DateTimeFromString(dateString);
                    TimeSpan timeDiff = Hourglass.ProjectedNow - lastDate;
                    // The stored count only ever grows. TimeSpan.Days truncates, so 2 days 23
                    // hours counts as 2. With 1 stored and 3 elapsed days it becomes 3; with 5
                    // stored it stays 5.
                    if (daysSincePurchase < timeDiff.Days)
                    {
                        daysSincePurchase = timeDiff.Days;
                        PlayerPrefs.SetInt("daysSincePurchase", timeDiff.Days);
                        Collection.TrySetInt("daysSincePurchase", timeDiff.Days);
                    }


                    // The statistic is sent on every call, even when the count did not change.
                    ChangePlayerStatistic("DaysSincePurchase", daysSincePurchase, "set_1");
                }
            }
        }

        public static void SetPurchaseDate()
        {
            // Restarts the count: stores now as the purchase date and 0 days, in both PlayerPrefs
            // and Collection, then pushes 0 to PlayFab.
            PlayerPrefs.SetString("lastPurchaseDate", Hourglass.DateTimeToString(Hourglass.ProjectedNow));
            PlayerPrefs.SetInt("daysSincePurchase", 0);
            Collection.TrySetString("lastPurchaseDate", Hourglass.DateTimeToString(Hourglass.ProjectedNow));
            Collection.TrySetInt("daysSincePurchase", 0);
            ChangePlayerStatistic("DaysSincePurchase", 0, "set_1");
        }

        public static void CheckUnlockedLocations()
        {
            List<Explore> group = Collection.GetGroup<Explore>("explore", true);
            if (group == null)
            {
                return;
            }

            if (group.Count == 0)
            {
                return;
            }

            int unlockedExplores = 0;
            foreach (Explore explore in group)
            {
                // Only explores on the main-story list count, and only while their Discover is not
                // sealed.
                if (mainStoryLocations.Contains(explore.Id))
                {
                    if (!explore.Discover.IsSealed())
                    {
                        unlockedExplores++;
                    }
                }
            }

            // The count is sent only when it exceeds the value stored in PlayerPrefs under
            // "explores_unlocked", defaulting to 0.
            if (unlockedExplores > PlayerPrefs.GetInt("explores_unlocked", 0))
            {
                // In "set" mode a successful update also stores the count in PlayerPrefs under
                // "exploresUnlocked".
                ChangePlayerStatistic("exploresUnlocked", unlockedExplores, "set");
            }
        }

        /// <summary>
        /// Explore ids that CheckUnlockedLocations may count; explores not listed here never add to
        /// the total.
        /// </summary>
        private static List<string> mainStoryLocations = new List<string>()
        {
            "explore_beach",
            "explore_coast",
            "explore_cave",
            "explore_ridge",
            "explore_palms",
            "explore_clearing",
            "explore_woods",
            "explore_meadow",
            "explore_waterfall",
            "explore_cavern",
            "explore_delta",
            "explore_jungle",
            "explore_swamp",
            "explore_valley",
            "explore_strand",
            "explore_plains",
            "explore_shore",
            "explore_haven",
            "explore_canyon",
            "explore_bay",
            "explore_pines",
            "explore_outpost",
            "explore_brushland",
            "explore_marsh",
            "explore_village",
            "explore_bramble",
            "explore_reef",
            "explore_refuge",
            "explore_hideout",
            "explore_shelf",
            "explore_lava",
            "explore_lava_cave",
            "explore_forest",
            "explore_volcano",
            "explore_crater",
            "explore_passage",
            "explore_paradise",
            "explore_abyss"
        };


    }
}
