/*
 * Popup for a part or resource. Setting Target runs Refresh, which asks ShopManager for a cost
 * gain and either shows a buy button listing its price tags or hides it, then fills the title,
 * description and icon. OnBuy pays, asking for confirmation above a threshold, then refreshes the
 * build view and navigates back; when the player can't pay, it opens the missing-resources flow.
 */
using UnityEngine;

namespace DriftwoodIsland {
	public class PartPopupView : PopupView {
		[SerializeField]
		protected TMPro.TextMeshProUGUI titleText;
		[SerializeField]
		protected TMPro.TextMeshProUGUI descriptionText;
		[SerializeField]
		protected UnityEngine.UI.Image image;

		[SerializeField]
		protected UnityEngine.UI.Button buyButton;
		[SerializeField]
		protected TMPro.TextMeshProUGUI buyText;

		protected Data.CostGain costGain;

		protected Data.Base target;

		public Data.Base Target {
			get { return target; }
			set {
				target = value;
				Refresh();
			}
		}

		public void OnBuy() {
			Data.ShopCostGain shopCostGain = costGain as Data.ShopCostGain;
			if (Logic.ShopManager.instance.CanPay(shopCostGain)) {
				// Floor of what BaseExtension.Add returns for the cost modifier, compared with the
				// negated threshold: with a threshold of 10, a diff of -15 asks for confirmation
				// and the dialog shows 15.
				int diff = Mathf.FloorToInt(Logic.BaseExtension.Add(shopCostGain.CostItemModifier).current);
				if (diff < -GlobalSettings.GetValue(GlobalSettings.Category.RUSH_CONFIRM_THRESHOLD)) {
					ConfirmationView.instance.Show(x => {
						if (x) {
							Logic.ShopManager.instance.TryToPay(shopCostGain);
							Game.BuildView.Refresh();
							Game.Navigation.Back(gameObject);
						}
					}, () => {
						return Mathf.Abs(Mathf.FloorToInt(Logic.BaseExtension.Add(shopCostGain.CostItemModifier).current));
					});
				} else {
					// Just buy it immediately
					Logic.ShopManager.instance.TryToPay(shopCostGain);
					Game.BuildView.Refresh();
					Game.Navigation.Back(gameObject);
				}
			} else if (shopCostGain != null && shopCostGain.CostItemModifier != null) {
				MissingInfo missing = MissingManager.instance.Buy(shopCostGain.CostItemModifier);
				// The missing flow calls OnBuy again through this callback, which rechecks whether
				// the player can pay.
				missing.callback = OnBuy;
				MissingView.instance.Show(missing);
			}
		}

		public override void Refresh() {
			base.Refresh();
			Clear();

			// Buy button
			costGain = Logic.ShopManager.instance.GetCostGainForObject(target);
			if (costGain != null) {
				buyButton.gameObject.SetActive(true);
				string s = string.Empty;
				foreach (var priceTag in Logic.ShopManager.instance.GetPriceTags(costGain))
					s += DisplayUtil.ToString(priceTag, true, true, false, true, true);
				buyText.text = s;
			} else {
				buyButton.gameObject.SetActive(false);
			}

			// Other stuff
			string title = string.Empty;
			string description = string.Empty;
			// Any target other than a Part or Resource leaves the title and description empty.
			if (target is Data.Part) {
				Data.Part part = target as Data.Part;
				title = part.DescriptionInfo.Title;
				description = part.DescriptionInfo.Description;
			} else if (target is Data.Resource) {
				Data.Resource resource = target as Data.Resource;
				title = resource.DescriptionInfo.Title;
				description = resource.DescriptionInfo.Description;
			}
			titleText.text = title;
			descriptionText.text = description;
			image.sprite = Data.Collection.GetIcon(target, Data.Collection.IconType.Id);
		}
	}
}
