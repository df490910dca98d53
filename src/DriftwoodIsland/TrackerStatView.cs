/*
 * A progress track: the bar and its percentage.
 */
using UnityEngine;

namespace DriftwoodIsland
{
    public class TrackerStatView : StatView
    {
        public void UpdateTrack(float ratio)
        {
            ratio = Mathf.Clamp01(ratio);
            SetBarProgress(fullImage, ratio);
            statText.text = Mathf.FloorToInt(ratio * 100f) + "%";
        }
    }
}
