using System.Collections;
using DriftwoodIsland.Data;
using UnityEngine;

namespace DriftwoodIsland
{
    public class BuildDialView : VerticalDialView<Build, BuildItemView>
    {
        [SerializeField]
        protected BuildHandleView handleView;

        protected override void Awake()
        {
            viewHandle = handleView;
            dialView = this;
            base.Awake();
        }

        // An upgrade replaces the build: the dial shows and selects the new one.
        public IEnumerator UpgradeSwitchDelay(Build toBuild)
        {
            Refresh();
            Select(toBuild);
            Focus(toBuild);
            yield break;
        }
    }
}
