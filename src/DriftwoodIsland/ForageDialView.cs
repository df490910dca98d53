/*
 * The dial of forage locations. It hands its forage handle to the shared vertical dial base and
 * hides any forage whose pile is spent.
 */
using DriftwoodIsland.Data;
using UnityEngine;

namespace DriftwoodIsland
{
    public class ForageDialView : VerticalDialView<Forage, ForageItemView>
    {
        [SerializeField]
        protected ForageHandleView handleView;

        protected override void Awake()
        {
            // Both fields are assigned before base.Awake runs, so the base sees them from its
            // first step.
            viewHandle = handleView;
            dialView = this;
            base.Awake();
        }

        // A forage whose pile has been collected burns away.
        protected override bool VisibiltyChecker(Forage model)
        {
            return base.VisibiltyChecker(model) && (model.ItemAmount == null || model.HasConsumables() || !model.ItemAmount.IsEmpty);
        }
    }
}
