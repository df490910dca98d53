/*
 * Tutorial step that points a hand at the forage view's handle and completes once the forage view
 * is open; interactions never satisfy it. The hand animation runs only while navigation is both in
 * use and animating, and is stopped otherwise.
 */
using DG.Tweening;
using DriftwoodIsland.Data;
using UnityEngine;
namespace DriftwoodIsland.Tutorial
{

    public class OpenForageTutorialPart : TutorialPart
    {

        public OpenForageTutorialPart()
        {

        }

        protected override bool TryInteractionCondition(Location location, Person person)
        {
            return false;
        }

        protected override bool CheckCondition()
        {
            if (Game.ForageView.IsOpen)
            {
                return true;
            }

            return false;
        }

        protected override void TriggerAnimations()
        {
            if (!Game.Navigation.IsInUse() || !Game.Navigation.IsAnimating())
            {
                TryToStopAnimation();
                return;
            }

            base.TriggerAnimations();
        }

        protected override void TryToStartAnimation()
        {
            base.TryToStartAnimation();

            handTransform.gameObject.SetActive(true);

            UpdatePosition();

            sequence = DOTween.Sequence();
            // The hand pops to full size after 0.2 s, then after 0.2 s more the screen distortion
            // starts at the hand's screen point and the press flag is set, to be cleared 0.5 s
            // later.
            sequence.Append(handTransform.DOScale(1f, 0.4f).SetEase(Ease.OutBack).SetDelay(0.2f));
            sequence.AppendInterval(0.2f);
            sequence.AppendCallback(() =>
            {
                Camera.main.GetComponent<ImageEffectDistort>().StartIt(RectTransformUtility.WorldToScreenPoint(Camera.main, handTransform.position));
                handAnimator.SetBool(pressHash, true);

            });

            sequence.AppendInterval(0.5f);

            sequence.AppendCallback(() =>
            {
                handAnimator.SetBool(pressHash, false);
            });

            // Re-pins the hand onto the handle target, with no offset, on every tween update.
            sequence.OnUpdate(UpdatePosition);
        }

        private void UpdatePosition()
        {

            handTransform.position = Game.ForageView.HandleView.AnimationTarget.position;
        }
    }
}
