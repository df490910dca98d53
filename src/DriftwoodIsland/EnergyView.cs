/*
 * A person's energy bar. It can start from an older value and ease to the current one.
 */
using DriftwoodIsland.Data;
using DriftwoodIsland.Logic;

namespace DriftwoodIsland
{
    public class EnergyView : AmountStatView
    {
        public Energy Energy
        {
            get { return amount as Energy; }
            set { Amount = value; }
        }

        public void SetEnergy(Energy energy, bool instant = false)
        {
            Amount = energy;
        }

        public void SetOldEnergy(Change oldEnergy)
        {
            if (amount != null)
            {
                SetEnergyTransition(oldEnergy, amount.ToParticle());
            }
        }

        public void SetEnergyTransition(Change from, Change to)
        {
            if (statAnimator != null)
            {
                statAnimator.Set(from, to);
            }
        }
    }
}
