/*
 * The winter island's timer on the map: while the winter event runs and its island is in view it
 * shows the time left; otherwise it is hidden.
 */
using System;
using DriftwoodIsland.Data;

public class WinterTimer : GeneralTimer
{
    public void SetData(WinterLiveEvent winter)
    {
        LiveEvent liveEvent = winter.LiveEvent;
        bool show = liveEvent != null && winter.IsActive() && winter.DisplayCondition();
        gameObject.SetActive(show);
        if (show)
        {
            UpdateTime(liveEvent.End - Hourglass.ProjectedNow, (liveEvent.End - liveEvent.Start).TotalMinutes);
        }
    }
}
