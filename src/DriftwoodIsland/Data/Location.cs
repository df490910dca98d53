using System.Collections.Generic;
using System.Linq;

namespace DriftwoodIsland.Data
{
    /// <summary>
    /// A location's price is its costs, and a build's parts too; stories are LocationExtension's.
    /// </summary>
    public partial class Location
    {
        private IEnumerable<ItemAmount> Costs()
        {
            IEnumerable<ItemAmount> costs = Cost ?? new List<ItemAmount>();
            Build build = this as Build;
            if (build != null && build.Parts != null)
            {
                costs = costs.Concat(build.Parts);
            }
            return costs.Where(x => x != null && x.Item != null);
        }

        public bool IsPayed()
        {
            return Costs().All(x => x.IsPayed());
        }

        public bool CanPay()
        {
            return Costs().All(x => x.CanPay());
        }

        public void Pay()
        {
            foreach (ItemAmount cost in Costs())
            {
                cost.Pay();
            }
        }

        /// <summary>
        /// Someone is assigned here.
        /// </summary>
        public bool IsOccupied()
        {
            return Assignment != null && Assignment.People != null && Assignment.People.Count > 0;
        }

        /// <summary>
        /// The job here is under way.
        /// </summary>
        public bool IsBusyWorking()
        {
            return Assignment != null && Assignment.State == AssignmentState.Working;
        }
    }
}
