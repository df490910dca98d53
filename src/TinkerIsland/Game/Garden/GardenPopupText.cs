/*
 * Pooled row that shows a single text. Destroy empties it before the row returns to the pool.
 */
using TinkerIsland.Game.Utils;
using TMPro;
using UnityEngine;

namespace TinkerIsland.Game.Garden
{
    public class GardenPopupText : Poolable
    {
        [SerializeField] TextMeshProUGUI textfield;

        public void Init(string text)
        {
            textfield.text = text;
        }

        public override void Destroy()
        {
            textfield.text = string.Empty;

            base.Destroy();
        }
    }
}
