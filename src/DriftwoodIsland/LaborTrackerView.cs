/*
 * Shows a panel listing the resources a labor gain produces, with an OK button and an ad that
 * boosts the gain. Show(gain, onAd, onComplete) stores the gain and callbacks. Show then rebuilds
 * the rows and grows the panel from height 62 to the base height plus the measured list height.
 * Watching an ad reports its result once through onAd and refreshes the rows. Closing runs
 * onComplete once and discards the rows.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using DriftwoodIsland.Data;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Color = UnityEngine.Color;
using Object = System.Object;

namespace DriftwoodIsland {
	
	public class LaborTrackerView : DialogView{
		
		public static LaborTrackerView instance;
		public RectTransform itemsContainter;
		public TextMeshProUGUI buttonText;
		public TextMeshProUGUI watchAdText;
		public Button okButton;
		public Button watchAdButton;

		private Stats gains;
		private LaborGain _laborGain;
		private Action<bool> _onAd;
		private Action _onComplete;
		private float contentHeight;
		
		Tweener tweener;
		
		/// <summary>
		/// Panel height without the list; the list's own height is added on top.
		/// </summary>
		private float defaultHeight = 226;
		
		protected override void Awake () {
			base.Awake();
			instance = this;
			
			gains = new Stats (itemsContainter);
			okButton.onClick.AddListener (Hide);
			watchAdButton.onClick.AddListener (WatchAd);
			
			AdsManager.OnAdAvailable.AddListener(OnVideoAvailable);

		}

		public void Show(LaborGain gain, Action<bool> onAd, Action onComplete)
		{
			rectTransform.DOKill();

			_laborGain = gain;
			_onAd = onAd;
			_onComplete = onComplete;

			// With nothing to show, an open panel hides and a closed one stays closed. The stored
			// gain and callbacks are replaced either way.
			if (_laborGain == null || !_laborGain.HasProduction || _laborGain.IsCollected == true)
			{
				if(state == DialogState.OPEN)
				{
					Hide();
				}
				
				return;
			}

			Show();
		}
		public override void Show ()
		{
			Refresh ();

			OnShowStart();
			rectTransform.DOKill();
			rectTransform.sizeDelta = new Vector2 (rectTransform.sizeDelta.x, 62);
			// contentHeight still holds the last measurement when the tween is built, so
			// RecalculateContentSize resets the end value as it starts. For example, a 120-high
			// list ends at 226 + 120 = 346.
			tweener = rectTransform.DOSizeDelta (new Vector2 (rectTransform.sizeDelta.x, defaultHeight + contentHeight), 0.5f).OnStart (RecalculateContentSize).SetEase (Ease.OutBack).OnComplete (OnShowEnd);
		}

		void Refresh()
		{
			List<ItemModifier> gainList = null;

			if (_laborGain != null)
			{
				gainList = _laborGain.CalculateGains();
			}

			int gainCount = gainList != null ? gainList.Count : 0;

			// Reuses row views: surplus rows are removed from the front, existing rows are
			// overwritten and missing ones added. For example, 5 rows and 3 gains removes two,
			// then refills the three left.
			while(gains.Count > gainCount)
			{
				gains.Remove(0);
			}

			int existingCount = gains.Count;

			for (int i = 0; i < gainCount; i++)
			{
				ItemModifierStatView itemStat = null;
				if (i >= existingCount) itemStat = gains.Add <ItemModifierStatView> ();
				else itemStat = gains.Get <ItemModifierStatView> (i);
				itemStat.Type = ChangeType.Gain;
				itemStat.ItemModifier = gainList[i];
			}

			OnVideoAvailable (AdsManager.instance.IsVideoAvailable);

			watchAdText.text = Mathf.FloorToInt (50) + "% " + Localization.Get(6719);
			watchAdButton.gameObject.SetActive (!_laborGain.IsBoosted);

			// Forces layout now so RecalculateContentSize reads the current container height.
			LayoutRebuilder.ForceRebuildLayoutImmediate(itemsContainter);
		}
		
		void RecalculateContentSize ()
		{
			contentHeight = itemsContainter.rect.height;
			tweener.ChangeEndValue(new Vector2(rectTransform.sizeDelta.x, defaultHeight + contentHeight), -1f);
		}

		void OnVideoAvailable (bool available)
		{
			watchAdButton.interactable = available;
		}

		public void WatchAd ()
		{
			if (AdsManager.instance.IsVideoAvailable)
			{
				// If the panel is not open, it reopens with the stored gain and callbacks before
				// the ad plays.
				if (state != DialogState.OPEN) Show (_laborGain, _onAd, _onComplete);

				AdsManager.instance.ShowVideo("Offline resource gain", "production boost", OnReward);
			}
		}
		void OnReward (bool success)
		{
			// onAd is cleared after its first call, so later ad results only refresh the rows.
			if (_onAd != null) 
			{
				_onAd (success);
				_onAd = null;
			}

			Refresh ();
		}

		protected override void OnHideEnd () {
			base.OnHideEnd();
			
			// onAd is cleared with onComplete, and only when onComplete was set.
			if (_onComplete != null)
			{
				_onComplete ();
				
				_onComplete = null;
				_onAd = null;
			}

			gains.Clear ();
		}

		public override void Hide()
		{
			base.Hide ();
		}

		protected override void OnDestroy ()
		{
			// AdsManager.OnAdAvailable is static, so the listener added in Awake is removed here.
			AdsManager.OnAdAvailable.RemoveListener(OnVideoAvailable);
			base.OnDestroy();
		}
	}
}
