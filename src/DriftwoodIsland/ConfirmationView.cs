/*
 * Every way out of the dialog ends in Answer: confirm, cancel, a shade click, the back button, or
 * navigation back from this view. Answer clears the callback before calling it, so any later way
 * out finds nothing left to answer.
 */
using System;
using TMPro;
using UnityEngine;

namespace DriftwoodIsland
{
    /// <summary>
    /// Asks before a big gem spending: shows the price (asked anew on Refresh, as earlier
    /// purchases change it) and answers the callback once, true on confirm.
    /// </summary>
    public class ConfirmationView : DialogView
    {
        public static ConfirmationView instance;

        [SerializeField]
        private TextMeshProUGUI priceText;

        private Action<bool> callback;
        private Func<int> price;

        protected override void Awake()
        {
            base.Awake();
            instance = this;
        }

        public void Show(Action<bool> callback, Func<int> price)
        {
            this.callback = callback;
            this.price = price;
            Show();
            Refresh();
        }

        public override void Refresh()
        {
            base.Refresh();
            if (price != null)
            {
                // The price function is called on each Refresh, so the shown number follows the
                // current cost.
                priceText.text = string.Format("{0}<i><b><sprite name=icons_diamond></b></i>", price());
            }
        }

        public void OnConfirm()
        {
            Answer(true);
        }

        public void OnCancel()
        {
            Answer(false);
        }

        protected override void OnShadeClick()
        {
            Answer(false);
        }

        protected override void OnBackButtonClick()
        {
            Answer(false);
        }

        // a back press closes it unconfirmed
        protected override void OnNavigation(GameObject view)
        {
            base.OnNavigation(view);
            if (view == gameObject)
            {
                Answer(false);
            }
        }

        private void Answer(bool result)
        {
            // The callback is cleared before navigating back, so if going back leads to
            // OnNavigation for this view, the nested Answer finds no callback.
            var answer = callback;
            callback = null;
            // Only an open dialog is navigated back, so a second Answer does not pop another view.
            if (state == DialogState.OPEN)
            {
                Game.Navigation.Back(gameObject);
            }
            if (answer != null)
            {
                answer(result);
            }
        }
    }
}
