/*
 * Teaches the player to open the rehab shop and close it again. Each LateUpdate picks a mode from
 * the shop state. Mode 0 means the shop is closed, and the hand sits by the rehab view. Mode 2
 * means the shop is open on another tab, and the hand points at the person tab. Mode 1 means the
 * shop is open on the person tab, and the mirrored hand points at the close button. Any open state
 * sets rehabOpened, so the step ends once the shop is closed after being opened.
 */
using DG.Tweening;
using DriftwoodIsland;
using DriftwoodIsland.Data;
using DriftwoodIsland.Logic;
using UnityEngine;

namespace DriftwoodIsland.Tutorial {
	public class OpenRehabTutorialPart : TutorialPart {
		private bool rehabOpened = false;
		private Transform targetTab;
		int mode = 0;
		[SerializeField]
		private int messageStepId = -1;

		protected override bool CheckEndCondition() {
			Game.PeopleView.Refresh();
			return rehabOpened && !Game.ShopView.gameObject.activeSelf;
		}

		public override void Begin() {
			base.Begin();
			BuildTapSequence();
			Show();
		}

		public override void Show() {
			base.Show();
			// The opening message follows the shop state at that moment: the base message if the
			// shop is open, the step message if it is closed.
			SetMessage(Localization.Get(Game.ShopView.gameObject.activeSelf ? messageTranslationId : messageStepId));
			handTransform.gameObject.SetActive(true);
			handTransform.localScale = Vector3.zero;
			handTransform.DOScale(1, 0.4f).SetEase(Ease.OutBack).SetDelay(0.5f).OnComplete(
				() => {
					sequence.Play();
				}
			);
		}

		private void LateUpdate() {
			if(hidden) return;
			var newMode = mode;
			if(!Game.ShopView.gameObject.activeSelf) {
				newMode = 0;
				handTransform.position = Game.RehabView.AnimationTarget.position + new Vector3(16, -16, 0);
			} else {
				if(Game.ShopView.IsOpen(ShopItemType.Person)) {
					rehabOpened = true;
					handTransform.position = Game.ShopView.closeButton.transform.position;
					newMode = 1;
				} else {
					rehabOpened = true;
					if(targetTab == null) {
						targetTab = Game.ShopView.personCategory.Tab.transform;
					}
					if(targetTab != null) {
						handTransform.position = targetTab.position;
					}
					newMode = 2;
				}
			}
			if(mode != newMode) {
				handTransform.DOKill(false);
				sequence.Rewind(true);
				handTransform.localScale = Vector3.zero;
				handTransform.DOScale(newMode == 1 ? new Vector3(-1f, 1f, 1f) : Vector3.one, 0.4f).SetEase(Ease.OutBack).SetDelay(0.5f).OnComplete(
					() => {
						sequence.Play();
					}
				);
				mode = newMode;
				// Only mode 0 uses messageStepId; modes 1 and 2 share messageTranslationId.
				SetMessage(Localization.Get(mode == 0 ? messageStepId : messageTranslationId));
			}
		}
	}
}
