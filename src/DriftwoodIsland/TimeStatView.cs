/*
 * A countdown: the time left as text and the part of the duration already passed as the bar.
 */
using System;
using UnityEngine;

namespace DriftwoodIsland
{
    public class TimeStatView : StatView
    {
        public void SetTime(TimeSpan countdown, TimeSpan duration)
        {
            if (countdown < TimeSpan.Zero)
            {
                countdown = TimeSpan.Zero;
            }

            statText.text = countdown.ToString(false, true);
            SetBarProgress(fullImage, duration.TotalSeconds > 0 ? 1f - (float)(countdown.TotalSeconds / duration.TotalSeconds) : 1f);
        }
    }
}
