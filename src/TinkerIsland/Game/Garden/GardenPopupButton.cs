/*
 * Pooled button row inside popup content. On click it plays a sound and runs its callback once;
 * the callback is cleared after the first click and on Destroy.
 */
using TinkerIsland.Game.Utils;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;

namespace TinkerIsland.Game.Garden
{
    public class GardenPopupButton : Poolable
    {
        [SerializeField] TextMeshProUGUI text;

        UnityAction callback;

        public GardenPopupButton Init(GameGarden garden, string text, UnityAction callback)
        {
            this.text.text = text;
            this.callback = callback;

            return this;
        }

        public void OnClick()
        {
            AudioController.Play("button_click");

            if (callback != null) callback.Invoke();
            callback = null;
        }

        public override void Destroy()
        {
            callback = null;

            base.Destroy();
        }
    }
}
