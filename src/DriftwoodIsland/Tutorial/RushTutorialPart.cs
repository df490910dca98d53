/*
 * Teaches the rush action on an explore location. Only the "rush" use is allowed, and the hand
 * tracks the explore handle's rush button, popping in again whenever the button shows while
 * neither tween is running.
 */
using DG.Tweening;
using DriftwoodIsland;
using DriftwoodIsland.Data;
using DriftwoodIsland.Logic;
using UnityEngine;

namespace DriftwoodIsland.Tutorial {
	public class RushTutorialPart : TutorialPart {
		bool wasShown = false;
		Tween handTween;

		/// <summary>
		/// The step can end only after the rush button has been seen hidden at least once; after
		/// that, a missing Explore or a non-empty Amount ends it.
		/// </summary>
		protected override bool CheckEndCondition() {
			if(!wasShown) return false;
			var action = Collection.GetObject<Explore>(tutorialActionId);
			if(action == null) {
				return true;
			}
			return !action.Amount.IsEmpty();
		}

		public override bool CanUse(string ID) {
			return ID == "rush";
		}

		public override void Begin() {
			base.Begin();
			BuildTapSequence();
			Show();
		}

		public override void Show() {
			base.Show();
			Game.ExploreView.Refresh();
			handTransform.gameObject.SetActive(true);
			handTransform.localScale = Vector3.zero;
			handTween = handTransform.DOScale(1, 0.4f).SetEase(Ease.OutBack).SetDelay(0.5f).OnComplete(
				() => {
					sequence.Play();
				}
			);
		}

		private void LateUpdate() {
			if(hidden) return;
			var target = Game.ExploreView.HandleView.rushButton;
			// handTween holds the last pop-in, so a running pop-in is not restarted every frame.
			if(target.shown && !sequence.IsPlaying() && !handTween.IsPlaying()) {
				handTransform.gameObject.SetActive(true);
				handTransform.localScale = Vector3.zero;
				handTween = handTransform.DOScale(1, 0.4f).SetEase(Ease.OutBack).SetDelay(0.5f).OnComplete(
					() => {
						sequence.Play();
					}
				);
			} else if(!target.shown){
				wasShown = true;
			}
			handTransform.position = target.transform.position;
		}
	}
}
