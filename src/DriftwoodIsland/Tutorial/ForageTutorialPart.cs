/*
 * Guides the player to assign people to the forage named by tutorialActionId. Once the forage view
 * shows that model, the hand pops in and its sequence plays. LateUpdate slides the hand from the
 * people view to the forage handle by lerp and hides the part while foraging is busy. The step
 * ends when Amount is full.
 */
using System.Collections;
using DG.Tweening;
using DriftwoodIsland;
using DriftwoodIsland.Data;
using DriftwoodIsland.Logic;
using UnityEngine;

namespace DriftwoodIsland.Tutorial {

	public class ForageTutorialPart : TutorialPart {
		public Forage _model;

        protected Forage model {
			get {
				if(_model == null) {
					_model = Collection.GetObject<Forage>(tutorialActionId);
				}
				return _model;
			}
		}

		protected override bool CheckEndCondition() {
			return model.Amount.IsFull();
		}

		public override void Begin() {
			base.Begin();
			BuildDragSequence();
			if(Game.ForageView.CurrentModel != model) {
				StartCoroutine(WaitForShow());
			} else {
				Show();
			}
		}

		IEnumerator WaitForShow() {
			// Polling every 0.5 seconds means Show can start up to half a second after the view
			// switches to this model.
			while(Game.ForageView.CurrentModel != model) {
				yield return new WaitForSeconds(0.5f);
			}
			StopAllCoroutines();
			Show();
		}

		public override void Show() {
			base.Show();
			handTransform.gameObject.SetActive(true);
			handTransform.DOScale(1, 0.4f).SetEase(Ease.OutBack).SetDelay(0.5f).OnComplete(
				() => {
					sequence.Play();
				}
			);
		}

		private void LateUpdate() {
			if(hidden) return;
			handTransform.position = Vector3.Lerp(Game.PeopleView.transform.position + new Vector3(30, -15, 0), Game.ForageView.HandleView.AnimationTarget.position + new Vector3(30, -20, 0), lerp);
			TryToHide();
		}

		private void TryToHide() {
			if(!hidden && model != null && model.IsBusyWorking()) {
				Hide();
			}
		}

		public override void End() {
			base.End();
			StopAllCoroutines();
		}
	}
}
