/*
 * Shows one shop offer that unlocks a person. Refresh turns the model into a ShopCostGain, looks
 * up the Person it grants, and from it fills a pooled CharacterView, the name, the skill list, the
 * price button and an essence progress track. Init spawns the CharacterView once, and Clear
 * returns it to the "views" pool, so a pooled item can be refreshed again after Clear. OnBuyClick
 * pays through ShopManager, or opens the card pack view when the wallet falls short.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using PathologicalGames;
using DriftwoodIsland.Data;
using DriftwoodIsland.Logic;

namespace DriftwoodIsland {
	public class EssenceShopItemView : ShopItemView<Data.ShopItem> {
		[Space]
		[SerializeField]
		private Button button;
		[SerializeField]
		private Sprite buySprite;
		[SerializeField]
		private Sprite unlockSprite;
		[SerializeField]
		private TextMeshProUGUI priceText;
		[SerializeField]
		private TextMeshProUGUI personName;
		[SerializeField]
		private RectTransform characterContainer;
		[SerializeField]
		private RectTransform sizeReference;
		[SerializeField]
		private SkillListView skillListView;
		[SerializeField]
		public RectTransform AnimationTarget;
		[SerializeField]
		private TrackerStatView essenceStatView;
		
		[Space]
		[SerializeField]
		private ComplexFontColor buyColor;
		[SerializeField]
		private ComplexFontColor unlockColor;

		/// <summary>
		/// Spawned lazily by Init; null means no instance is held, which is what Refresh and Clear
		/// test.
		/// </summary>
		private CharacterView characterView;

		private bool canBuy;
		public bool CanBuy { get { return canBuy; } }

		public override void Init() {
			base.Init();
			if (characterView == null) {
				// Spawned under characterContainer so that the container's scale, set in Refresh,
				// also sizes the character.
				characterView = PoolManager.Pools["views"].Spawn("CharacterView", characterContainer.transform)
					.GetComponent<CharacterView>();
				characterView.transform.localScale = Vector3.one;
				characterView.Init();
			}
		}

		public override void Refresh() {
			base.Refresh();
			if (characterView == null) {
				Init();
			}

			this.costGain = new ShopCostGain(model, model);
			Person person = Data.Collection.GetObject<Person>(costGain.gainId);
			characterView.Person = person;

			// Update position and scale
			if (characterView.Person != null) {
				// Fits the character to half the reference image's preferred height: with a
				// preferred height of 300 and a character rect 75 tall, refHeight is 150 and the
				// container is scaled by 2.
				float refHeight = sizeReference.GetComponent<Image>().preferredHeight * 0.5f;
				float charHeight = (characterView.transform as RectTransform).rect.height;
				float scale = refHeight / charHeight;
				characterContainer.localScale = Vector2.one;
				characterContainer.localScale = new Vector2(scale, scale);
			}

			if (Localization.Replacables.Contains(Localization.currentCode))
				personName.text = string.Format("{0}\n<size=10><color=#7C1B34FF>{1}</color></size>", person.DescriptionInfo.Title, person.DescriptionInfo.Description);
			else
				personName.text = string.Format("{0}\n<font=\"title_10\"><size=10><color=#7C1B34FF>{1}</color></size></font>", person.DescriptionInfo.Title, person.DescriptionInfo.Description);


			skillListView.Person = person;

			float costAmount = Math.Abs(costGain.CostItemModifier.Current);
			float costWalletAmount = costGain.CostItemModifier.Item.Amount.Current;

			// Approximately lets a cost equal to the wallet count as affordable despite float
			// rounding. When the wallet falls short, ratio is how far it gets toward the cost,
			// e.g. 20 owned of 50 gives 0.4 for the track.
			canBuy = costAmount <= costWalletAmount || Mathf.Approximately(costAmount, costWalletAmount);
			float ratio = canBuy ? 1.0f : (costWalletAmount * 1.0f / costAmount);
			if (canBuy) {
				button.image.overrideSprite = unlockSprite;
				priceText.text = Localization.Get(541).ToUpper();
				priceText.color = FontManager.Data.GetShaderColor(unlockColor);
			} else {
				button.image.overrideSprite = buySprite;
				priceText.text = Localization.Get(206).ToUpper();
				priceText.color = FontManager.Data.GetShaderColor(buyColor);
			}

			essenceStatView.UpdateTrack(ratio);
		}

		public override void Clear() {
			if (characterView != null) {
				PoolManager.Pools["views"].Despawn(characterView.transform);
				// The view is despawned and reset with Init before the reference is dropped, so
				// the next Init spawns a fresh one.
				characterView.Init();
				characterView = null;
			}
			base.Clear();
		}

		public void OnBuyClick() {
            if (!EnableBuying) {
                return;
            }

            if (ShopManager.instance.CanPay(this.CostGain)) {
                // Buying is switched off before paying so a repeated click can't start a second
                // payment; this class never sets it back to true.
                this.EnableBuying = false;
                ShopManager.instance.TryToPay(this.CostGain);
                // Only a gem price reports its amount to analytics as gems; any other cost
                // resource reports 0.
                int gems = this.CostGain.CostItemModifier.Item.Id == "resource_gem" ? (int)this.CostGain.CostItemModifier.Current : 0;
                AnalyticsManager.EconomyTransaction("Buy Survivor", String.Format("{0} {1}, {2} {3} ", (int)this.CostGain.CostItemModifier.Current, this.CostGain.CostItemModifier.Item.Id, "unlocks", costGain.gainId), gems, "Shop Screen - Survivors section");
            } else {
                CardPackView.instance.Show();
                return;
            }
        }
	}
}
