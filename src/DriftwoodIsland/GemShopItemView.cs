/*
 * Shows one real-money gem pack. Refresh sets the gem amount, icon, title and best-value badge
 * from the model id, and OnEnable fills in the price from the store's product metadata once
 * billing is ready. A click pays through ShopManager at most once per second. When the purchase
 * arrives, HandleCostGain plays particles and flies gem icons toward the resources view. Clear
 * resets the price flag and the model so a reused item looks the price up again.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DriftwoodIsland {
	public class GemShopItemView : ShopItemView<Data.ShopItem> {
		[Space]
        [SerializeField]
        private TextMeshProUGUI priceText;
		[SerializeField]
		private TextMeshProUGUI resourceText;
		[SerializeField]
		private TextMeshProUGUI titleText;
		[SerializeField]
		private Image icon;
		[SerializeField]
		private Animation _animation;
		[SerializeField]
		private ParticleSystem buyParticles;

        [SerializeField]
		private Image bestValue;

        /// <summary>
        /// Set once the store price is shown; OnEnable then skips the lookup until Clear resets it.
        /// </summary>
        private bool isPriceTextSet;

		/// <summary>
		/// Starts at creation time, so clicks within the first second after the view is created are
		/// ignored as well.
		/// </summary>
		private DateTime lastClicked = DateTime.Now;

        public override void Refresh() {
			base.Refresh();
			resourceText.text = string.Format("{0} <voffset=-1><i><b><sprite name=\"icons_diamond\"></i></b>", CostGain.gainValue);
			// Each known pack id picks its own icon and title key; only gem_shop_item_5 shows the
			// best-value badge, and an unknown id looks like gem_shop_item_1. The activeSelf
			// checks skip SetActive calls that would change nothing.
			switch (model.Id) {
				case "gem_shop_item_1":
				icon.sprite = Data.Collection.GetIcon("gems_handful", Data.Collection.IconType.Id);
				titleText.text = Localization.Get(190);
					if (bestValue.gameObject.activeSelf) {
						bestValue.gameObject.SetActive(false);
					}
				break;
				case "gem_shop_item_2":
				icon.sprite = Data.Collection.GetIcon("gems_bag", Data.Collection.IconType.Id);
				titleText.text = Localization.Get(191);
					if (bestValue.gameObject.activeSelf) {
						bestValue.gameObject.SetActive(false);
					}
				break;
				case "gem_shop_item_3":
				icon.sprite = Data.Collection.GetIcon("gems_sack", Data.Collection.IconType.Id);
				titleText.text = Localization.Get(192);
					if (bestValue.gameObject.activeSelf) {
						bestValue.gameObject.SetActive(false);
					}
				break;
				case "gem_shop_item_4":
				icon.sprite = Data.Collection.GetIcon("gems_bucket", Data.Collection.IconType.Id);
				titleText.text = Localization.Get(193);
					if (bestValue.gameObject.activeSelf) {
						bestValue.gameObject.SetActive(false);
					}
				break;
				case "gem_shop_item_5":
				icon.sprite = Data.Collection.GetIcon("gems_box", Data.Collection.IconType.Id);
				titleText.text = Localization.Get(194);
					if (!bestValue.gameObject.activeSelf) {
						bestValue.gameObject.SetActive(true);
					}
				break;
				case "gem_shop_item_6":
				icon.sprite = Data.Collection.GetIcon("gems_chest", Data.Collection.IconType.Id);
				titleText.text = Localization.Get(195);
					if (bestValue.gameObject.activeSelf) {
						bestValue.gameObject.SetActive(false);
					}
				break;
				case "gem_shop_item_7":
				icon.sprite = Data.Collection.GetIcon("gems_safe", Data.Collection.IconType.Id);
				titleText.text = Localization.Get(196);
					if (bestValue.gameObject.activeSelf) {
						bestValue.gameObject.SetActive(false);
					}
				break;
                default:
                icon.sprite = Data.Collection.GetIcon("gems_handful", Data.Collection.IconType.Id);
                titleText.text = Localization.Get(190);
                    if (bestValue.gameObject.activeSelf) {
                        bestValue.gameObject.SetActive(false);
                    }
                break;
			}
            // Sizes the icon to its sprite's native size, since each case may pick a different
            // sprite.
            DisplayUtil.SetNativeSizeFromSprite(icon, icon.sprite);
		}

		public void OnBuyClick() {
			// A click less than one second after the last accepted one does nothing.
			if (DateTime.Now - lastClicked > TimeSpan.FromSeconds(1)) {
                lastClicked = DateTime.Now;
                Logic.ShopManager.instance.TryToPay(this.CostGain);
            }
		}

		protected override void HandleCostGain(Data.CostGain costGain) {
            this.DelayedGemAnimation();
        }

		private void DelayedGemAnimation() {
			if ( buyParticles != null ) {
				buyParticles.Play();
			}
			// Sends up to five icons of the gained resource from this item's icon to that
			// resource's target in the resources view, after a one-second delay, and destroys them
			// when done.
			AnimationSequence.AnimateIcon(
				Data.Collection.GetObject(this.costGain.GainItemModifier.Item.Id), 
				icon.rectTransform, 
				Game.ResourcesView.GetView(
					Data.Collection.GetObject<Data.Resource>(this.costGain.GainItemModifier.Item.Id)
				).AnimationTarget,
				5, // max amount of particles
				1f, // delay
				0f, // duration
				true // destroy
			);
			_animation.Play(PlayMode.StopAll);
		}

		protected override void OnEnable() {
            // Before the game is ready nothing is set, so the price is filled in on a later
            // enable.
            if (!Game.IsReady)
                return;

            if (isPriceTextSet) {
                return;
            }

            if (BillingManager.instance.IsInitialized && CostGain != null) {
                BillingProduct product = BillingManager.instance.GetProductWithSku(CostGain.sku);

                if (product != null && product.product != null) {
                    var price = product.product.metadata.localizedPrice;
                    var currency = product.product.metadata.isoCurrencyCode;
                    // The ISO code RUB is replaced by the ruble sign before formatting, e.g. "99
                    // RUB" becomes "99 ₽".
                    if (currency == "RUB") {
                        currency = "₽";
                    }
                    
                    var value = String.Format("{0} {1}", price, currency).ToUpper();

                    if (!string.IsNullOrEmpty(value)) {
                        priceText.text = value;
                        isPriceTextSet = true;
                    }
                    return;
                }  
            }

            // Reached when billing isn't initialized or the product is unknown; the fallback text
            // is shown and the flag stays false, so the next enable tries the store again.
            if( !isPriceTextSet )
                priceText.text = Localization.Get(206);
        }

		public override void Clear() {
            // Resetting the flag and dropping the model and cost gain before base.Clear lets a
            // pooled item be given another pack.
            isPriceTextSet = false;
			costGain = null;
			model = null;
			base.Clear();
		}
	}
}
