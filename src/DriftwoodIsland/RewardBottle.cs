using System;
using DriftwoodIsland.Data;
using DriftwoodIsland.Logic;

namespace DriftwoodIsland
{
    /// <summary>
    /// The bottle that washes ashore (World.UseBottle): once its cooldown is over it can be
    /// opened for a few gems (as much as an ad's paradrop), which starts the next cooldown
    /// (World.BottleEffect).
    /// </summary>
    public class RewardBottle : BasicView
    {
        private static readonly TimeSpan COOLDOWN = TimeSpan.FromHours(4);

        public bool IsReady
        {
            get
            {
                var effect = Collection.World.BottleEffect;
                return Collection.World.UseBottle && (effect == null || effect.CooldownEnd <= Hourglass.ProjectedNow);
            }
        }

        public void OnClick()
        {
            if (IsReady)
            {
                Game.PopupView.CreatePopupBottle(this);
            }
        }

        public ItemModifier Open()
        {
            if (!IsReady)
            {
                return null;
            }

            var gems = ShopManager.instance.GenerateGems(GlobalSettings.GetValue(GlobalSettings.Category.AD_PARADROP_MIN), GlobalSettings.GetValue(GlobalSettings.Category.AD_PARADROP_MAX), GlobalSettings.GetValue(GlobalSettings.Category.AD_PARADROP_EXP));
            gems.Item.Change(gems.Add(), ResourceChangeType.Gain, "Bottle");
            var now = Hourglass.ProjectedNow;
            Collection.World.BottleEffect = new TimedEffect { EffectStart = now, EffectEnd = now, CooldownStart = now, CooldownEnd = now + COOLDOWN };
            return gems;
        }
    }
}
