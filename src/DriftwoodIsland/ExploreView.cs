/*
 * An island on the explore map, placed at its map slot. A newly found island hides until the
 * camera reaches it and then pops up.
 */
using DG.Tweening;
using DriftwoodIsland.Data;
using UnityEngine;

namespace DriftwoodIsland
{
    public class ExploreView : LocationView<Explore>
    {
        [SerializeField]
        protected RectTransform tagParent;

        protected Slot slot;

        public Slot Slot
        {
            get { return slot; }
            // Setting a slot places the view at once, negating PosY for the anchored position;
            // null leaves it where it was.
            set
            {
                slot = value;
                if (slot != null)
                {
                    (transform as RectTransform).anchoredPosition = new Vector2(slot.PosX, -slot.PosY);
                }
            }
        }

        public override void Init()
        {
            base.Init();
            // Restores full scale, since Hide leaves a view at zero.
            transform.localScale = Vector3.one;
        }

        public override void Clear()
        {
            base.Clear();
            slot = null;
        }

        public void Hide()
        {
            // Kills any running tween first so an ongoing pop-up can't scale the view back up.
            transform.DOKill();
            transform.localScale = Vector3.zero;
        }

        public void PlayShowNewAnimation()
        {
            if (model != null)
            {
                // Clears the flag so the island no longer counts as new.
                model.IsNew = false;
            }
            transform.DOKill();
            // Grows from the current scale to full over half a second, overshooting slightly
            // before settling.
            transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack);
        }

        public RectTransform GetTagParent()
        {
            return tagParent != null ? tagParent : transform as RectTransform;
        }
    }
}
