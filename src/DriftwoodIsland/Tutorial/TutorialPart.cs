using System.Collections.Generic;
using DG.Tweening;
using DriftwoodIsland;
using DriftwoodIsland.Data;
using TMPro;
using UnityEngine;

namespace DriftwoodIsland.Tutorial {

	// One step of the tutorial, a prefab in TutorialView's list. TutorialView makes a copy, asks
	// Check whether the step is done, calls Begin when it becomes the current step and End when it
	// is done. While current, the step says what the player may open, select, use and deploy.
	//
	// A step is done when CheckEndCondition says so, by default when CheckCondition does (the
	// steps that ask to open a dial override that one). Most steps show their hand and message in
	// Begin and Show with a drag or tap sequence; the others let TriggerAnimations, called every
	// frame, start and stop the hand through TryToStartAnimation and TryToStopAnimation.
	public class TutorialPart : MonoBehaviour {

		[HideInInspector]
		public int tutorialListId = -1;
		// The id of what the step asks for: a location to work, a dial to open ("explore").
		public string tutorialActionId = string.Empty;
		// The ids that the player may open, select or use besides it during the step.
		[SerializeField]
		protected List<string> allowedIds = new List<string>();
		public int messageTranslationId = -1;

		[SerializeField]
		protected Transform handTransform;
		[SerializeField]
		protected Animator handAnimator;
		[SerializeField]
		protected TextMeshProUGUI message;

		protected Sequence sequence;
		// How far the dragging hand has come from the people card to the dial (0 to 1).
		protected float lerp;
		protected bool hidden = true;
		protected readonly int pressHash = Animator.StringToHash("press");
		private bool animating;

		public bool Check() {
			return CheckEndCondition();
		}

		protected virtual bool CheckEndCondition() {
			return CheckCondition();
		}

		protected virtual bool CheckCondition() {
			return false;
		}

		public virtual void Begin() {
			hidden = true;
			handTransform.localScale = Vector3.zero;
			handTransform.gameObject.SetActive(false);
			message.gameObject.SetActive(false);
		}

		public virtual void End() {
			TryToStopAnimation();
			KillSequence();
			handTransform.DOKill();
			hidden = true;
		}

		public virtual void Show() {
			hidden = false;
			message.gameObject.SetActive(true);
			if(messageTranslationId >= 0) {
				SetMessage(Localization.Get(messageTranslationId));
			}
		}

		public virtual void Hide() {
			hidden = true;
			if(sequence != null) {
				sequence.Pause();
			}
			handTransform.DOKill();
			handTransform.gameObject.SetActive(false);
			message.gameObject.SetActive(false);
		}

		protected void SetMessage(string text) {
			message.text = text;
		}

		public void SendAnalytics() {
			AnalyticsManager.SendEvent("tutorial_step", new Dictionary<string, object>() {
				{ "step", tutorialListId },
				{ "action", tutorialActionId }
			});
		}

		// The hand presses on the people card, drags to the dial (lerp 0 to 1) and lets go, over
		// and over; it waits paused for Show.
		protected void BuildDragSequence() {
			KillSequence();
			lerp = 0f;
			sequence = DOTween.Sequence();
			sequence.AppendCallback(() => { lerp = 0f; handAnimator.SetBool(pressHash, true); });
			sequence.AppendInterval(0.3f);
			sequence.Append(DOTween.To(() => lerp, x => lerp = x, 1f, 1f).SetEase(Ease.InOutQuad));
			sequence.AppendCallback(() => handAnimator.SetBool(pressHash, false));
			sequence.AppendInterval(0.6f);
			sequence.SetLoops(-1).SetAutoKill(false).Pause();
		}

		// The hand taps where it stands, over and over; it waits paused for Show.
		protected void BuildTapSequence() {
			KillSequence();
			sequence = DOTween.Sequence();
			sequence.AppendCallback(() => handAnimator.SetBool(pressHash, true));
			sequence.AppendInterval(0.3f);
			sequence.AppendCallback(() => handAnimator.SetBool(pressHash, false));
			sequence.AppendInterval(0.7f);
			sequence.SetLoops(-1).SetAutoKill(false).Pause();
		}

		private void KillSequence() {
			if(sequence != null) {
				sequence.Kill();
				sequence = null;
			}
		}

		private void Update() {
			TriggerAnimations();
		}

		protected virtual void TriggerAnimations() {
			if(!animating) {
				TryToStartAnimation();
			}
		}

		protected virtual void TryToStartAnimation() {
			animating = true;
		}

		protected virtual void TryToStopAnimation() {
			if(!animating) return;
			animating = false;
			KillSequence();
			handAnimator.SetBool(pressHash, false);
			handTransform.DOKill();
			handTransform.localScale = Vector3.zero;
			handTransform.gameObject.SetActive(false);
		}

		public virtual bool CanSelect(string ID) {
			return Allows(ID);
		}

		public virtual bool CanUse(string ID) {
			return Allows(ID);
		}

		public virtual bool CanOpen(string ID) {
			return Allows(ID);
		}

		public virtual bool MustSelectInGroup(string GROUP) {
			return false;
		}

		public virtual bool CanDeploy(Location location, Person person) {
			return TryInteractionCondition(location, person);
		}

		// By default only the step's own location takes people.
		protected virtual bool TryInteractionCondition(Location location, Person person) {
			return location != null && location.Id == tutorialActionId;
		}

		private bool Allows(string ID) {
			return ID == tutorialActionId || allowedIds.Contains(ID);
		}
	}
}
