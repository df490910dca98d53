/*
 * Adds an offset to the Hourglass clock scaled by a slider and shows its total duration every
 * frame. Each Skip method turns the slider value into whole units of one time scale and adds them
 * as an offset.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DriftwoodIsland
{
    public class TimeSkip : MonoBehaviour
    {
        [SerializeField]
        TextMeshProUGUI durationText = null;
        [SerializeField]
        Slider slider = null;

        void Awake()
        { }

        public void SkipDay()
        {
            // The cast truncates, so a slider value of 0.5 gives 12 hours and 0.99 gives 23.
            int hours = (int)(24f * slider.value);
            Data.Hourglass.AddOffset(new TimeSpan(0, hours, 0, 0));
        }

        public void SkipHour()
        {
            int minutes = (int)(60f * slider.value);
            Data.Hourglass.AddOffset(new TimeSpan(0, minutes, 0));
        }

        public void SkipMinute()
        {
            int seconds = (int)(60 * slider.value);
            Data.Hourglass.AddOffset(new TimeSpan(0, 0, seconds));
        }

        public void SkipSecond()
        {
            int milliseconds = (int)(1000 * slider.value);
            Data.Hourglass.AddOffset(new TimeSpan(0, 0, 0, 0, milliseconds));
        }

        void Update()
        {
            TimeSpan duration = Data.Hourglass.Duration;
            // Rich-text color tags color each line, and only the day, hour, minute and second
            // parts of the duration are shown.
            durationText.text = string.Format("<#000000FF>TOTAL TIME\n" +
                                              "<#8F2FE3FF>days:{0}\n" +
                                              "<#2F98E3FF>hours:{1}\n" +
                                              "<#D9E32FFF>min:{2}\n" +
                                              "<#E3412FFF>sec:{3}",
                                              duration.Days, duration.Hours, duration.Minutes, duration.Seconds);
        }
    }
}
