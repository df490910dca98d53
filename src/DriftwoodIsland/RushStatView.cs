/*
 * A rush button. Calculate gives its price in gems, shown as text; a click pays through Rush when
 * the player can afford it, else offers the missing gems.
 */
using System;
using DriftwoodIsland.Data;
using DriftwoodIsland.Logic;
using UnityEngine;
using UnityEngine.UI;

namespace DriftwoodIsland
{
    public class RushStatView : StatView
    {
        [SerializeField]
        protected Button button;

        public RushType rushType;
        public Func<ItemModifier> Calculate;
        public Action<ItemModifier> Rush;
        public bool shown;

        public override void Init()
        {
            // Removing first keeps a repeated Init from adding OnClick twice.
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(OnClick);
        }

        public void Show()
        {
            shown = true;
            gameObject.SetActive(true);
            Refresh();
        }

        public void Hide()
        {
            shown = false;
            gameObject.SetActive(false);
        }

        public override void Refresh()
        {
            ItemModifier cost = Calculate != null ? Calculate() : null;
            // Shows the cost as a whole positive number. A Current of -12.7 floors to -13 and
            // reads 13, while 12.7 reads 12. Without a cost the label is empty.
            statText.text = cost != null ? Mathf.Abs(Mathf.FloorToInt(cost.Current)).ToString() : string.Empty;
        }

        public void OnClick()
        {
            // The cost is computed again at click time, not taken from the label.
            ItemModifier cost = Calculate != null ? Calculate() : null;
            if (cost == null || Rush == null)
            {
                return;
            }

            if (ShopManager.instance.CanPay(cost))
            {
                Rush(cost);
            }
            else
            {
                MissingInfo missing = MissingManager.instance.Buy(cost);
                // Hands OnClick to the missing-resources flow as its callback, so the rush can be
                // tried again with a freshly computed cost.
                missing.callback = OnClick;
                MissingView.instance.Show(missing);
            }
        }
    }
}
