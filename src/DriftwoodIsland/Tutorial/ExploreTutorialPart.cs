/*
 * Guides the player to start exploring the location named by tutorialActionId. After an optional
 * showDelay, the hand pops in and its sequence plays. LateUpdate moves the hand between the people
 * view and the explore handle by lerp and hides the part once exploring is busy. Two flags choose
 * when the step ends.
 */
using System.Collections;
using DG.Tweening;
using DriftwoodIsland;
using DriftwoodIsland.Data;
using DriftwoodIsland.Logic;
using UnityEngine;

namespace DriftwoodIsland.Tutorial {
	public class ExploreTutorialPart : TutorialPart {
		[SerializeField]
		private float showDelay;
		[SerializeField]
		private bool completeOnStartExplore;
		[SerializeField]
		private bool completeOnFinishExplore;
		Explore _model;

		/// <summary>
		/// Resolved once in Awake; the rest of the class reads _model directly.
		/// </summary>
		private void Awake() {
			if(_model == null) {
				_model = Collection.GetObject<Explore>(tutorialActionId);
			}
		}

		/// <summary>
		/// If both flags are set, completeOnStartExplore wins and ends the step once exploring is
		/// busy. Otherwise completeOnFinishExplore waits for Discover to fill, and with neither
		/// flag set, any non-empty Discover ends it.
		/// </summary>
		protected override bool CheckEndCondition() {
			if(completeOnStartExplore) {
				return _model.IsBusyWorking();
			} else if(completeOnFinishExplore) {
				return _model.Discover.Amount.IsFull();
			} else {
				return !_model.Discover.Amount.IsEmpty();
			}
		}

		public override void Begin() {
			base.Begin();
			BuildDragSequence();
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
			handTransform.gameObject.SetActive(true);
			handTransform.DOScale(1, 0.4f).SetEase(Ease.OutBack).SetDelay(0.5f).OnComplete(
				() => {
					sequence.Play();
				}
			);
		}

		private void LateUpdate() {
			if(hidden) return;
			handTransform.position = Vector3.Lerp(Game.PeopleView.transform.position + new Vector3(30, -15, 0), Game.ExploreView.HandleView.AnimationTarget.position + new Vector3(30, -20, 0), lerp);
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
