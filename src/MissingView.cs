/*
 * Dialog that lists the prices of what is missing, with a button that asks MissingManager to make
 * the purchase. Show(MissingInfo) subscribes to MissingManager's change event, and Hide
 * unsubscribes. Each change rebuilds the pooled item rows and the button, or hides the dialog once
 * the info can no longer be bought. The static instance is the last one to run Awake.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using PathologicalGames;
using DriftwoodIsland;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.Events;
using DriftwoodIsland.Data;

public class MissingView : DialogView {

	public static MissingView instance = null;

	public RectTransform itemsContainter;
	
	public TextMeshProUGUI buttonText;
	public Image buttonImage;
	public Sprite payButtonSprite;
	public Sprite buyGemsSprite;

	private FontReplace fontReplace;
	
	private MissingInfo _currentInfo;
	private List<MissingItem> viewList = new List<MissingItem>();
	
	override protected void Awake() {
		base.Awake();
		instance = this;
		fontReplace = buttonText.GetComponent<FontReplace>();
	}
	
	public override void Show() {
		base.Show();
	}

	public void Show(MissingInfo info)
	{
		if (!info.canBuy) return;
		
		useDialogCamera = Game.ExploreView.IsOpen || Game.BuildView.IsOpen;
		dialogCanvas.SetDialogCamera(useDialogCamera, disableUICamera);
		// Removing the listener first keeps repeated Show calls from adding it twice.
		MissingManager.instance.OnChange.RemoveListener(OnChange);
		MissingManager.instance.OnChange.AddListener(OnChange);
		_currentInfo = info;
		Show();
		
		AddItems(_currentInfo);
	}

	void OnChange(MissingInfo info)
	{
		_currentInfo = info;
		if (!info.canBuy)
		{
			Hide();
			return;	
		}
		AddItems(_currentInfo);
	}
	
	void AddItems(MissingInfo info)
	{
		ClearItems();
		for (var i = 0; i < info.prices.Count; i++)
		{
			var modifier = info.prices[i];
			var view = PoolManager.Pools["views"].Spawn("MissingItem", itemsContainter).GetComponent<MissingItem>();
			view.Init();
			view.priceModifier = modifier;
			view.Refresh();
			viewList.Add(view);
		}

		string text = null;
		
		if (info.buyGems)
		{
			buttonImage.overrideSprite = buyGemsSprite;

			if (fontReplace != null)
			{
				fontReplace.Replace(Localization.currentCode);
			}
			
			text = Localization.Get(206);
		}
		else
		{
			buttonImage.overrideSprite = payButtonSprite;
			if (fontReplace != null)
			{
				fontReplace.Replace("en");
			}
			// The pay label is the rounded-down absolute sum followed by a TextMeshPro sprite tag
			// for the sum item's icon, with the font set to English.
			text = string.Format("{0}<i><b><sprite name={1}></b></i>", (int)Mathf.Abs(info.sum.Current), info.sum.Item.IconInfo.IconId);
		}

		// If the label came out empty, localized string 206 and the current language's font are
		// used instead.
		if (string.IsNullOrEmpty(text))
		{
			text = Localization.Get(206);
			if (fontReplace != null)
			{
				fontReplace.Replace(Localization.currentCode);
			}
		}

		buttonText.text = text;
	}

	void ClearItems()
	{
		if (viewList.Count == 0) return;
		
		// Walks backwards so RemoveAt does not shift the entries still to visit.
		for (var i = viewList.Count-1; i >= 0; i--)
		{
			var view = viewList[i];
			PoolManager.Pools["views"].Despawn(view.transform);
			viewList.RemoveAt(i);
		}
	}

	public void Purchase()
	{
		MissingManager.instance.Purchase(_currentInfo, false);
	}
	
	public override void Hide() {
		
		MissingManager.instance.OnChange.RemoveListener(OnChange);
		base.Hide();
	}
	protected override void OnHideEnd() {
		base.OnHideEnd();
	}
}
