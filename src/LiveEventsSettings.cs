/*
 * JsonUtility-serializable shape of the "liveEvents" setting: a list of entries whose dates and
 * state are stored as text and parsed each time a property is read.
 */
using System;
using System.Collections.Generic;
using DriftwoodIsland.Data;
using UnityEngine;

[Serializable]
public class LiveEventsSettings
{
    public List<LiveEventSetting> events;
}

[Serializable]
public class LiveEventSetting
{
    /// <summary>
    /// Invariant-culture day/month/year pattern with 24-hour time; any other layout fails to parse.
    /// </summary>
    public const string timeFormat = "dd/MM/yyyy HH:mm:ss";
    [SerializeField] private string start;
    [SerializeField] private string end;
    [SerializeField] private string name;
    [SerializeField] private string state;

    private DateTime startDate;
    private DateTime endDate;

    [SerializeField] private string reset = string.Empty;


    public DateTime StartDate
    {
        get
        {
            // On failure TryParseExact yields DateTime.MinValue. AssumeUniversal alone returns a
            // local time, so ToUniversalTime converts the value back to UTC.
            DateTime.TryParseExact(start, timeFormat, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AssumeUniversal,
                out startDate);
            startDate = startDate.ToUniversalTime();
            return startDate;
        }
    }


    public DateTime EndDate
    {
        get
        {
            DateTime.TryParseExact(end, timeFormat, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AssumeUniversal, out endDate);
            endDate = endDate.ToUniversalTime();
            return endDate;
        }
    }


    public LiveEventState State
    {
        get
        {
            var liveEventState = LiveEventState.None;
            if (!string.IsNullOrEmpty(state))
                liveEventState = (LiveEventState)Enum.Parse(typeof(LiveEventState), state, true);

            return liveEventState;
        }
    }

    public string Reset => reset;
    public string Name => name;
}
