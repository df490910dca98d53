using System;
using DriftwoodIsland.Data;

namespace DriftwoodIsland
{
    /// <summary>
    /// The steam engine, a time machine: a run moves the island's clock an hour ahead, so all
    /// that is under way gets an hour done. A run is paid with gems (the first one is free, see
    /// SteamEnginePopupView) or with an ad, and recorded in World.SteamEngineGems or SteamEngineAds.
    /// </summary>
    public class TimeMashineView : BasicView
    {
        private static readonly TimeSpan RUN = TimeSpan.FromHours(1);

        public void OnClick()
        {
            if (Collection.World.UseSteamEngine)
            {
                Game.PopupView.CreatePopupSteamEngine(this);
            }
        }

        public void BeginGems()
        {
            Collection.World.SteamEngineGems = Run();
        }

        public void OnWatchSuccess(bool success)
        {
            if (success)
            {
                Collection.World.SteamEngineAds = Run();
            }
        }

        private TimedEffect Run()
        {
            var start = Hourglass.ProjectedNow;
            Hourglass.AddOffset(RUN);
            Game.Instance.Refresh();
            return new TimedEffect { EffectStart = start, EffectEnd = start + RUN };
        }
    }
}
