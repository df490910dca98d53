/*
 * Show takes a content object, destroys any earlier one, moves the new one under contentContainer,
 * and fills it and the labels from the pack before showing the dialog. Buying marks the pack,
 * raises onBuy and then navigates back. When hiding ends the content is destroyed, so each Show
 * must be given a fresh content object.
 */
using DriftwoodIsland.Data;
using DriftwoodIsland.Logic;
using TMPro;
using UnityEngine;

namespace DriftwoodIsland
{
    /// <summary>
    /// A value pack in full: the pack's own content view, its price and its time left; buying
    /// hands the pack to onBuy.
    /// </summary>
    public class ValuePackView : DialogView
    {
        [SerializeField]
        private RectTransform contentContainer;
        [SerializeField]
        private TextMeshProUGUI titleText;
        [SerializeField]
        private TextMeshProUGUI priceText;
        [SerializeField]
        private TextMeshProUGUI discountText;
        [SerializeField]
        private TextMeshProUGUI timeText;

        public ValuePackEvent onBuy = new ValuePackEvent();

        private ValuePackContent content;
        private ValuePackData data;

        public void Show(ValuePackContent content, ValuePackData data)
        {
            // The old content is removed first, so at most one content object sits in the
            // container.
            RemoveContent();
            this.content = content;
            this.data = data;
            // Passing false to SetParent keeps the content's local layout instead of its world
            // position.
            content.transform.SetParent(contentContainer, false);
            content.UpdateContent(data);

            titleText.text = data.BundleTitle;
            priceText.text = data.Price;
            discountText.text = data.Discount;
            timeText.text = data.settings.isDiscounted ? DisplayUtil.ToString(data.settings.end - Hourglass.ProjectedNow) : string.Empty;
            Show();
        }

        public void OnBuyClick()
        {
            if (data == null)
            {
                return;
            }
            data.UseType = ValuePackUseType.BUY_FROM_VIEW;
            onBuy.Invoke(data);
            // Navigation goes back only after onBuy has run, so the listeners see the pack while
            // the dialog is still open.
            Game.Navigation.Back(gameObject);
        }

        public void StartBuyAnimation(Person person)
        {
            if (content != null)
            {
                content.StartBuyAnimation(person);
            }
            else
            {
                // Without a content object, for example after hiding ended, the unlock animation
                // plays in the bare container.
                Game.DialogNewCharacterUnlocked.Animate(person, contentContainer);
            }
        }

        protected override void OnHideEnd()
        {
            base.OnHideEnd();
            // Destroys the content once the hide has finished, not at its start, so it stays
            // visible while the dialog animates out.
            RemoveContent();
        }

        private void RemoveContent()
        {
            if (content != null)
            {
                Destroy(content.gameObject);
                content = null;
            }
        }
    }
}
