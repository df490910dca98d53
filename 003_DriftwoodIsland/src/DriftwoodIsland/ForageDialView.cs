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
            viewHandle = handleView;
            dialView = this;
            base.Awake();
        }
    }
}
