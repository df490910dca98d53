/*
 * Shows one claimable reward in a dialog that grows open and shrinks shut. AddReward sets the
 * reward, either the given item and amount or a gem roll, and spawns its row in the scroll list.
 * Claim grants that reward and then forgets it. Hide claims before it starts closing, so a pending
 * reward is granted when the dialog hides, and the rows are cleared only once the close animation
 * ends.
 */
using System.Collections.Generic;
using UnityEngine;
using DriftwoodIsland.Data;
using UnityEngine.UI;
using TMPro;
using DriftwoodIsland.Logic;
using PathologicalGames;
using DG.Tweening;

namespace DriftwoodIsland{
    public class RewardView : DialogView {
        [SerializeField] private TextMeshProUGUI textInfo;
        private ScrollRect scrollRect;
        [SerializeField] private Button claimButton;

        /// <summary>
        /// The single reward that Claim grants; each AddReward call replaces it, so only the latest
        /// one is kept.
        /// </summary>
        private Data.ItemModifier claimReward;
        private List<RewardItem> items = new List<RewardItem>();
        
        protected override void Awake() {
            base.Awake();
            scrollRect = GetComponentInChildren<ScrollRect>();
        }

        public void UpdateView(RewardData rewardData) {
            try
            {
            }
            catch
            {
            }
        }

        /// <summary>
        /// For any item but gems, the reward is AMOUNT of targetItem. For gems, AMOUNT is ignored
        /// and the amount is rolled from the ad paradrop minimum, maximum and exponent settings.
        /// </summary>
        public void AddReward(Item targetItem, int AMOUNT) {
            if (targetItem.Id != "resource_gem") {
                claimReward = new ItemModifier
                {
                    Item = targetItem,
                    Current = (float) AMOUNT
                };
            } else {
                claimReward = ShopManager.instance.GenerateGems(GlobalSettings.GetValue(GlobalSettings.Category.AD_PARADROP_MIN), GlobalSettings.GetValue(GlobalSettings.Category.AD_PARADROP_MAX), GlobalSettings.GetValue(GlobalSettings.Category.AD_PARADROP_EXP));
            }
            var item = PoolManager.Pools["views"].Spawn("RewardItem", scrollRect.content).GetComponent<RewardItem>();
            items.Add(item);
            item.SetAmount(Collection.GetIcon<Item>(claimReward.Item, Collection.IconType.Id), (int) claimReward.Current);
            // Keeps the info text below every row spawned so far.
            textInfo.transform.SetAsLastSibling();
            // A reward of zero or less leaves the claim button off.
            claimButton.enabled = claimReward.Current > 0;
        }

        public void Clear() {
            foreach (var item in items)
            {
                item.Remove();
            }
            items.Clear();
            claimButton.enabled = false;
            textInfo.gameObject.SetActive(false);
            claimReward = null;
        }

        public void Claim() {
            // With nothing to claim, message 211 is shown and nothing is granted.
            if (claimReward == null) {
                ToastView.AddToastMessage(Localization.Get(211), 2.5f);
                return;
            }

            if (claimReward != null && claimReward.Item.Id != "resource_gem") {
                ClaimNormal();
            } else if (claimReward != null) {
                ClaimNormal();
            }

            claimReward = null;
        }

        private void ClaimNormal() {
            // Grants the amount as a Gain through the item's Change. The toast shows it cut to a
            // whole number, so 7.9 reads 7.
            claimReward.Item.Change(new Change {current = claimReward.Current}, ResourceChangeType.Gain, "Rewarded wideo");
            ToastView.AddToastMessage(string.Format(Localization.Get(212), (int) claimReward.Current), 2.5f);
            AudioController.Play("reward_collect");
            claimReward = null;
        }
        
        public void OnClaimClick() {
            base.OnBackButtonClick();
        }

        /// <summary>
        /// Shade and back clicks go through the same base back handling as the claim click.
        /// </summary>
        protected override void OnShadeClick() {
            OnClaimClick();
        }

        protected override void OnBackButtonClick() {
            OnClaimClick();
        }

        protected override void OnNavigation(GameObject view) {
            if (view == gameObject) {
                Hide();
            }
        }

        /// <summary>
        /// Kills any size tween still running, then grows the height from 0 to 270 over half a
        /// second with an overshoot ease.
        /// </summary>
        public override void Show() {
            OnShowStart();
            RectTransform rect = transform as RectTransform;
            rect.DOKill();
            rect.sizeDelta = new Vector2(rect.sizeDelta.x, 0);
            rect.DOSizeDelta(new Vector2(rect.sizeDelta.x, 270), 0.5f).SetEase(Ease.OutBack).OnComplete(OnShowEnd);
        }

        public override void Hide() {
            // Claiming at the start of Hide grants a pending reward before the dialog shrinks.
            Claim();
            OnHideStart();
            RectTransform rect = transform as RectTransform;
            rect.DOSizeDelta(new Vector2(rect.sizeDelta.x, 0), 0.5f).SetDelay(0f).SetEase(Ease.InBack).OnComplete(OnHideEnd);
        }

        protected override void OnHideEnd()
        {
            base.OnHideEnd();
            // Rows are despawned only after the shrink finishes, so they stay visible while the
            // dialog closes.
            Clear();
        }
    }
}
