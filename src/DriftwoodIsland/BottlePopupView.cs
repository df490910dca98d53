/*
 * Opens the shown bottle, toasts the gems it gave, plays the collect sound and refreshes the
 * resources bar, then closes; with no bottle or no gems it only closes.
 */
namespace DriftwoodIsland
{
    /// <summary>
    /// The popup of a washed-up bottle: opening it gives its gems.
    /// </summary>
    public class BottlePopupView : PopupView
    {
        private RewardBottle bottle;

        public RewardBottle Bottle
        {
            get { return bottle; }
            set { bottle = value; }
        }

        public void OnOpen()
        {
            var gems = bottle != null ? bottle.Open() : null;
            if (gems != null)
            {
                ToastView.AddToastMessage(string.Format(Localization.Get(212), (int)gems.Current), 2.5f);
                AudioController.Play("reward_collect");
                Game.ResourcesView.Refresh();
            }
            OnClose();
        }
    }
}
