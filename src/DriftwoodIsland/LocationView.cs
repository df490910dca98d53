/*
 * A location in a dial: its title, and its progress as "current/max" and a bar.
 */
using DriftwoodIsland.Data;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DriftwoodIsland
{
    public class LocationView<T> : ContainerView<T> where T : Location
    {
        [SerializeField]
        protected TextMeshProUGUI title;

        [SerializeField]
        protected TextMeshProUGUI amountText;

        [SerializeField]
        protected Image progressBar;

        public override void Refresh()
        {
            if (model == null)
            {
                return;
            }

            title.text = Title(model.DescriptionInfo);

            Amount amount = model.Amount;
            float progress = 0f;
            // Progress is the share of the way from Min to Max, for example Min 0, Max 20, Current
            // 5 gives 0.25. A null amount, or a Max not above Min, leaves it at 0 and avoids
            // dividing by zero.
            if (amount != null && amount.Max > amount.Min)
            {
                progress = (amount.Current - amount.Min) / (amount.Max - amount.Min);
            }
            // A missing or unlimited amount shows no text; otherwise both values are floored, so
            // 5.7 of 20 shows "5/20".
            amountText.text = amount == null || amount.Unlimited ? string.Empty : string.Format("{0}/{1}", Mathf.FloorToInt(amount.Current), Mathf.FloorToInt(amount.Max));
            // Only the right anchor moves, clamped to 0..1, so the bar fills from its left edge.
            progressBar.rectTransform.anchorMax = new Vector2(Mathf.Clamp01(progress), progressBar.rectTransform.anchorMax.y);
        }
    }
}
