/*
 * The dial of labor locations. It passes its labor handle to the shared vertical dial base before
 * that base wakes.
 */
using DriftwoodIsland.Data;
using UnityEngine;

namespace DriftwoodIsland
{
    public class LaborDialView : VerticalDialView<Labor, LaborItemView>
    {
        [SerializeField]
        protected LaborHandleView handleView;

        protected override void Awake()
        {
            viewHandle = handleView;
            dialView = this;
            base.Awake();
        }
    }
}
