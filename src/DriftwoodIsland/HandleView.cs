/*
 * The handle of a dial: it shows the dial's current location (title, progress, the rush button
 * while people work there), hints what a hovering person card would add, and tells the dial when
 * it is pressed.
 */
using System;
using DG.Tweening;
using DriftwoodIsland.Data;
using DriftwoodIsland.Logic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

namespace DriftwoodIsland
{
    public class HandleView : BasicView, IPointerDownHandler
    {
        [SerializeField]
        protected TextMeshProUGUI title;

        [SerializeField]
        protected GameObject handleTitle;

        [SerializeField]
        protected AmountStatView amountView;

        [SerializeField]
        protected RectTransform animationTarget;

        public RushStatView rushButton;

        /// <summary>
        /// Set by the owning dial; while it is null, presses are ignored.
        /// </summary>
        public Action<PointerEventData> onDown;

        protected Location model;
        /// <summary>
        /// The Time.time at which Update next refreshes.
        /// </summary>
        private float nextTick;

        public Location Model
        {
            get { return model; }
            set { model = value; }
        }

        public RectTransform AnimationTarget { get { return animationTarget; } }

        // The skill that work at this dial's locations uses.
        protected virtual SkillType Skill { get { return SkillType.None; } }

        /// <summary>
        /// Wires the rush button to this handle's pricing and payment; this must run before the
        /// button is used.
        /// </summary>
        public override void Init()
        {
            rushButton.Init();
            rushButton.Calculate = CalculateRush;
            rushButton.Rush = OnRush;
        }

        public override void Refresh()
        {
            // With no model, the title is emptied and the amount view gets null.
            title.text = model != null ? Title(model.DescriptionInfo) : string.Empty;
            amountView.Amount = model != null ? model.Amount : null;

            // The button shows only for timed work in progress. It is hidden only when shown, so
            // Hide isn't called on a button that is already hidden.
            if (IsWorking())
            {
                rushButton.Show();
            }
            else if (rushButton.shown)
            {
                rushButton.Hide();
            }
        }

        // Once a second: the rush button and its price follow the work.
        private void Update()
        {
            // Refreshes at most once a second and only while a model is set; for example, a
            // refresh at Time.time 10.3 makes the next one wait until 11.3.
            if (model != null && Time.time >= nextTick)
            {
                nextTick = Time.time + 1f;
                Refresh();
            }
        }

        public void OnPointerDown(PointerEventData data)
        {
            if (onDown != null)
            {
                onDown(data);
            }
        }

        public void OnPersonCardHover(Person person)
        {
            // The future amount is the hovering person's skill of this dial's Skill type. With no
            // person, no model or no such skill it is 0, and the flicker runs only while a person
            // hovers.
            Skill skill = person != null && model != null ? person.FindSkill(Skill) : null;
            amountView.SetFutureAmount(skill != null ? skill.Current : 0f);
            amountView.SetFlickering(person != null);
        }

        public void BounceBack()
        {
            // Completing running tweens and resetting the scale makes repeated bounces start from
            // 1 instead of stacking; the scale goes to 1.1 and back over two 0.15 s yoyo loops.
            transform.DOKill(true);
            transform.localScale = Vector3.one;
            transform.DOScale(1.1f, 0.15f).SetLoops(2, LoopType.Yoyo);
        }

        public void ShowHandleTitle()
        {
            handleTitle.SetActive(true);
        }

        public void HideHandleTitle()
        {
            handleTitle.SetActive(false);
        }

        private bool IsWorking()
        {
            return model != null && model.Assignment != null && model.Assignment.Type == AssignmentType.Duration && model.Assignment.State == AssignmentState.Working;
        }

        private ItemModifier CalculateRush()
        {
            if (!IsWorking())
            {
                return null;
            }

            ItemModifier cost = new ItemModifier();
            cost.Item = Collection.GetObject<Resource>("resource_gem");
            // The price is negative because it is a cost, and it is based on the minutes left
            // until the work ends; for example, 30 minutes left gives -RushCost(30, 1).
            cost.Current = -PayUtil.RushCost((float)(model.Assignment.End - Hourglass.ProjectedNow).TotalMinutes, 1f);
            return cost;
        }

        private void OnRush(ItemModifier cost)
        {
            // Checked again, since the work may have ended between pricing and pressing.
            if (!IsWorking())
            {
                return;
            }

            // Pays the gems and reports a positive count. It then finishes the work and refreshes
            // so the button hides.
            cost.Item.Change(cost.Add(), ResourceChangeType.Cost);
            AnalyticsManager.GemsSpent("rush", model.Id, Mathf.Abs(Mathf.FloorToInt(cost.Current)));
            Work.Rush(model);
            Refresh();
        }
    }
}
