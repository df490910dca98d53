/*
 * Walks the player through unlocking a person from the shop. Each LateUpdate picks a mode from the
 * shop state. Mode 0 means the shop is closed, and the hand sits by the rehab view. Mode 2 means
 * the person tab is open and the person is still locked, and the hand sits on the shop item. Mode
 * 1 means another tab is open, and the hand sits on the person tab. A mode change restarts the
 * hand pop-in. The step ends once the person is unlocked after the person tab was seen open.
 */
using System.Collections;
using DG.Tweening;
using DriftwoodIsland;
using DriftwoodIsland.Data;
using DriftwoodIsland.Logic;
using UnityEngine;

namespace DriftwoodIsland.Tutorial {

	public class BuyPersonPart : TutorialPart {
		[SerializeField]
		private float showDelay;
		private bool peopleMenuOpen = false;
		private Transform targetTab;
		[Header("Buy person part")]
		[SerializeField]
		private TutorialAction buyPersonAction;
		private TutorialAction mainAction;
		[SerializeField]
		private string buyPersonId;
		private string mainActionId;
		[SerializeField]
		private int buyPersonMessageId;
		[SerializeField]
		private int messageStepId = -1;
		[SerializeField]
		private string shopItemId;
		PersonShopItemView shopItem;
		[SerializeField]
		private string personId;
		Person person;
		int mode = 0;

		protected override bool CheckEndCondition() {
			Game.PeopleView.Refresh();
			return person != null && !person.IsLocked() && peopleMenuOpen;
		}

		public override void Begin() {
			base.Begin();
			person = Collection.GetObject<Person>(personId);
			// Looked up once per Begin; mode 2 in LateUpdate places the hand on this item's
			// animation target.
			shopItem = Game.ShopView.Get(ShopManager.instance.Get(shopItemId)) as PersonShopItemView;
			BuildTapSequence();
			if(showDelay > 0) {
				StartCoroutine(WaitForShow());
			} else {
				Show();
			}
		}

		IEnumerator WaitForShow() {
			yield return new WaitForSeconds(showDelay);
			StopAllCoroutines();
			Show();
		}

		public override void Show() {
			base.Show();
			SetMessage(mode);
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
			} else if(Game.ShopView.IsOpen(ShopItemType.Person) && person.IsLocked()) {
				peopleMenuOpen = true;
				newMode = 2;
				handTransform.position = shopItem.AnimationTarget.transform.position;
			} else if(!Game.ShopView.IsOpen(ShopItemType.Person) || person.IsLocked()) {
				peopleMenuOpen = false;
				// The tab transform is cached after the first lookup that returns one.
				if(targetTab == null) {
					targetTab = Game.ShopView.personCategory.Tab.transform;
				}
				if(targetTab != null) {
					handTransform.position = targetTab.position;
				}
				newMode = 1;
			}
			if(mode != newMode) {
				// Running hand tweens are killed without completing and the sequence rewinds, so
				// each new pop-in starts from scale zero.
				handTransform.DOKill(false);
				sequence.Rewind(true);
				handTransform.localScale = Vector3.zero;
				// Mode 1 scales x to -1, mirroring the hand horizontally; modes 0 and 2 use normal
				// scale.
				handTransform.DOScale(newMode == 1 ? new Vector3(-1f, 1f, 1f) : Vector3.one, 0.4f).SetEase(Ease.OutBack).SetDelay(0.5f).OnComplete(
					() => {
						sequence.Play();
					}
				);
				mode = newMode;
			}
			SetMessage(mode);
		}

		/// <summary>
		/// Modes 0 and 1 share the step message, and mode 2 shows the buy message. Mode 3 shows the
		/// base messageTranslationId, and any other value leaves the message unchanged.
		/// </summary>
		private void SetMessage(int mode) {
			switch(mode) {
				case 0:
					SetMessage(Localization.Get(messageStepId));
					break;
				case 1:
					SetMessage(Localization.Get(messageStepId));
					break;
				case 2:
					SetMessage(Localization.Get(buyPersonMessageId));
					break;
				case 3:
					SetMessage(Localization.Get(messageTranslationId));
					break;
			}
		}
	}
}
