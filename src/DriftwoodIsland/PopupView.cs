/*
 * Base popup that registers itself with navigation in Init. The close button and navigation back
 * both lead to Remove, which unregisters the popup and asks the popup manager to destroy it.
 * Refresh also clears the view.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DriftwoodIsland {
	public class PopupView : BasicView {
		[SerializeField]
		protected Button closeButton;

		protected override void Awake() {
			closeButton.onClick.RemoveAllListeners();
			closeButton.onClick.AddListener(OnClose);

			Game.Navigation.onBack.AddListener(OnNavigation);
		}

		public override void Init() {
			base.Init();
			Game.Navigation.Add(this.gameObject);
		}

		protected void OnNavigation(GameObject view) {
			if (view == gameObject)
				Remove();
		}

		public virtual void OnClose() {
			Game.Navigation.Back(gameObject);
		}

		protected virtual void Remove() {
			Game.Navigation.Remove(this.gameObject);
			Game.PopupView.DestroyPopup(this);
		}

		public override void Refresh() {
			base.Refresh();
			Clear();
		}
	}
}
