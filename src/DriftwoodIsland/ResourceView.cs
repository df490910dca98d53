/*
 * An item the player holds: its icon and amount. Collected items fly to its icon.
 */
using DriftwoodIsland.Data;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DriftwoodIsland
{
    public class ResourceView : ContainerView<Item>
    {
        [SerializeField]
        protected Image icon;

        [SerializeField]
        protected TextMeshProUGUI amountText;

        public RectTransform AnimationTarget { get { return icon.rectTransform; } }

        public override void Refresh()
        {
            if (model == null)
            {
                return;
            }

            icon.sprite = Collection.GetIcon(model);
            amountText.text = model.Amount != null ? Mathf.FloorToInt(model.Amount.Current).ToString() : string.Empty;
        }
    }
}
