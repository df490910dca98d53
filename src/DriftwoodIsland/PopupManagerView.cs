/*
 * Keeps the open content popups in a dictionary keyed by name (the steam engine's or bottle's
 * name, or the part id), so each Create call reuses the matching popup or spawns one from the
 * "views" pool under the container. Every Create call shows the dialog. DestroyPopup unregisters,
 * clears and despawns a popup, and hides the dialog once none are left.
 */
using UnityEngine;

using System.Linq;
using System.Collections.Generic;

namespace DriftwoodIsland {
	public class PopupManagerView : DialogView {
		[SerializeField]
		protected RectTransform container;

		Dictionary<string, PopupView> popups = new Dictionary<string, PopupView>();

		protected override void OnShadeClick() {
			// Close all content popups
			List<PopupView> openPopups = popups.Values.ToList();
			foreach (var popupView in openPopups) {
				Game.Navigation.Back(popupView.gameObject);
			}
		}

		protected override void Awake() {
			base.Awake();
			this.gameObject.SetActive(true);
		}

		public override void Show() {
			dialogCanvas.SetDialogCamera(useDialogCamera, disableUICamera);
			base.Show();
		}

		public SteamEnginePopupView CreatePopupSteamEngine(TimeMashineView steamEngine) {
			PopupView existing = null;
			SteamEnginePopupView popup = null;

			if (popups.TryGetValue(steamEngine.name, out existing))
				popup = existing as SteamEnginePopupView;

			if (popup == null) {
				popup = PathologicalGames.PoolManager.Pools["views"]
				.Spawn("SteamEnginePopupView", container)
				.GetComponent<SteamEnginePopupView>();
				popup.name = steamEngine.name;
				// Init registers the new popup with navigation before it is positioned and given
				// its steam engine.
				popup.Init();
				RectTransform rect = popup.transform as RectTransform;
				rect.anchoredPosition = Vector2.zero;

				// Update references
				popup.SteamEngine = steamEngine;

				popups.Add(popup.name, popup);
			}
			Show();
			return popup;
		}

		public BottlePopupView CreatePopupBottle(RewardBottle rewardBottle) {
			PopupView existing = null;
			BottlePopupView popup = null;

			if (popups.TryGetValue(rewardBottle.name, out existing))
				popup = existing as BottlePopupView;

			if (popup == null) {
				popup = PathologicalGames.PoolManager.Pools["views"]
				.Spawn("BottlePopupView", container)
				.GetComponent<BottlePopupView>();
				popup.name = rewardBottle.name;
				popup.Init();
				RectTransform rect = popup.transform as RectTransform;
				rect.anchoredPosition = Vector2.zero;

				// Update references
				popup.Bottle = rewardBottle;

				popups.Add(popup.name, popup);
			}
			Show();
			return popup;
		}

		public PartPopupView CreatePartPopup(Data.Part part) {
			PopupView existing = null;
			PartPopupView popup = null;

			if (popups.TryGetValue(part.Id, out existing))
				popup = existing as PartPopupView;

			if (popup == null) {
				popup = PathologicalGames.PoolManager.Pools["views"]
                .Spawn("PartPopupView", container)
                .GetComponent<PartPopupView>();
				popup.name = part.Id;
				popup.Init();
				RectTransform rect = popup.transform as RectTransform;
				rect.anchoredPosition = Vector2.zero;
				// A sizeDelta of -100 in x makes the part popup 100 units narrower than the span
				// of its anchors.
				rect.sizeDelta = new Vector2(-100, 0);

				// Update references
				popup.Target = part;
				
				popups.Add(popup.name, popup);
			}
			Show();
			return popup;
		}

		public void DestroyPopup(PopupView popupView) {
			popups.Remove(popupView.name);
			popupView.Clear();
			PathologicalGames.PoolManager.Pools["views"].Despawn(popupView.transform);

			// Hides the shared dialog only when the last popup is gone.
			if (popups.Count == 0)
				Hide();
		}
	}
}
