/*
 * Popup offering to start a steam engine for gems or by watching an ad. Init builds a fixed 90-gem
 * cost from inline XML and refreshes the price label. When World.SteamEngineGems is null, the
 * label shows 0 and OnBuy starts the engine without paying; otherwise OnBuy pays or opens the
 * missing-resources flow, which calls OnBuy again.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;

namespace DriftwoodIsland {
	public class SteamEnginePopupView : PopupView {
		[SerializeField]
		private TextMeshProUGUI textButton;

		[SerializeField]
		private Button watchAddButton;

		TimeMashineView steamEngine;

		Data.CostGain costGain;
		public TimeMashineView SteamEngine {
			get { return steamEngine; }
			set { steamEngine = value; }
		}

		protected override void OnEnable() {
			base.OnEnable();
			// Subscribing and then applying the current availability keeps the ad button in step
			// from the moment the popup is enabled; OnDisable removes the listener.
			AdsManager.OnAdAvailable.AddListener(OnAdAvailable);
			OnAdAvailable(AdsManager.instance.IsVideoAvailable);
		}

		protected override void OnDisable() {
			base.OnDisable();
			AdsManager.OnAdAvailable.RemoveListener(OnAdAvailable);
		}

		public override void Init() {
			base.Init();

			string xml = "<shopItem id=\"steam_engine\" type=\"part\">\n\t\t\t\t\t<cost id=\"resource_gem\" value=\"{0}\">\n\t\t\t\t\t\t<itemModifier id=\"resource_gem\" current=\"-{0}\" />\n\t\t\t\t\t</cost>\n\t\t\t\t</shopItem>";
			costGain = new Data.CostGain(Data.Collection.Factory.CreateXmlDocument(string.Format(xml, 90)).FirstChild, null);

			Refresh();
		}

		public override void Refresh() {
			base.Refresh();
			Logic.ShopManager.PriceTag priceTag = Logic.ShopManager.instance.GetPriceTags(costGain)[0];
			if (Data.Collection.World.SteamEngineGems == null)
				priceTag.value = 0f;
			textButton.text = DisplayUtil.ToString(priceTag, true, true, false, true, true);
		}

		public void OnBuy() {
			if (Data.Collection.World.SteamEngineGems == null) {
				steamEngine.BeginGems();
				OnClose();
				return;
			}
			if (Logic.ShopManager.instance.CanPay(costGain)) {
				Logic.ShopManager.instance.TryToPay(costGain);
				steamEngine.BeginGems();
				OnClose();
			} else {
				MissingInfo missing = MissingManager.instance.Buy(costGain);
				missing.callback = OnBuy;
				MissingView.instance.Show(missing);
			}
		}

		private void OnAdAvailable(bool available) {
			watchAddButton.interactable = available;
		}

		public void OnWatchAd() {
			// On success the ad calls the engine's OnWatchSuccess, not this popup.
			AdsManager.instance.ShowVideo("Steam Engine", "Steam Engine Activation", steamEngine.OnWatchSuccess);
		}
	}
}
