/*
 * Guides the player through the build named by tutorialActionId. Begin polls every half second
 * until the build view shows that model, then the hand pops in and its sequence plays. LateUpdate
 * slides the hand between the people view and the build handle by lerp, and hides the part while
 * the build is busy. The step ends when the build's Amount is full.
 */
using System.Collections;
using DG.Tweening;
using DriftwoodIsland;
using DriftwoodIsland.Data;
using DriftwoodIsland.Logic;
using UnityEngine;

namespace DriftwoodIsland.Tutorial {

	public class BuildTutorialPart : TutorialPart {

		public Build _model;

        protected Build model {
			get {
				// The lookup runs on first use and repeats on each access for as long as it
				// returns null.
				if(_model == null) {
					_model = Collection.GetObject<Build>(tutorialActionId);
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
			if(Game.BuildView.CurrentModel != model) {
				StartCoroutine(WaitForShow());
			} else {
				Show();
			}
		}

		IEnumerator WaitForShow() {
			while(Game.BuildView.CurrentModel != model) {
				yield return new WaitForSeconds(0.5f);
			}
			StopAllCoroutines();
			Show();
		}

		public override void Show() {
			base.Show();
			message.transform.localPosition = new Vector3(0, 80, 0);
			handTransform.gameObject.SetActive(true);
			handTransform.DOScale(1, 0.4f).SetEase(Ease.OutBack).SetDelay(0.5f).OnComplete(
				() => {
					sequence.Play();
				}
			);
		}

		private void LateUpdate() {
			handTransform.position = Vector3.Lerp(Game.PeopleView.transform.position + new Vector3(30, -15, 0), Game.BuildView.HandleView.AnimationTarget.position + new Vector3(30, -20, 0), lerp);
			TryToHide();
		}

		private void TryToHide() {
			if(_model != null && _model.IsBusyWorking()) {
				Hide();
			}
		}

		public override void End() {
			StopAllCoroutines();
			base.End();
		}
	}
}
