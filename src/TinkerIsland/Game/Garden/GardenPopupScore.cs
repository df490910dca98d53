/*
 * Pooled score row added for "score" entries; Init returns the instance.
 */
using TinkerIsland.Game.Utils;
using TMPro;
using UnityEngine;

namespace TinkerIsland.Game.Garden
{
    public class GardenPopupScore : Poolable
    {
        [SerializeField] TextMeshProUGUI text;

        public GardenPopupScore Init(GameGarden garden)
        {
            return this;
        }

        public override void Destroy()
        {
            base.Destroy();
        }
    }
}
