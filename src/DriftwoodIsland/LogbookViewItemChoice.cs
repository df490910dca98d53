/*
 * Shows a logbook entry that offers story choices as pooled buttons, or shows text once a choice
 * is made. SetData finds the owning location and may attach a part-shop addon. It then either
 * spawns buttons for the data's choices or shows the stored text. Clicking a button runs the
 * choice's Select, and on success the result text is written back into the data so a later rebind
 * shows it. RemoveChoices returns the buttons and addon to the "views" pool and tweens the bubble
 * down to the new button area.
 */
using DriftwoodIsland.Data;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;
using UnityEngine.Events;
using DG.Tweening;
using PathologicalGames;

namespace DriftwoodIsland
{
	public class LogbookViewItemChoice : LogbookViewItem
	{
		[SerializeField] private LayoutGroup layout;
		[SerializeField] private LayoutElement bubbleLayout;
		[SerializeField] private RectTransform addonHolder;
		[SerializeField] private RectTransform buttonHolder;
		[SerializeField] private RectTransform icon;
		[SerializeField] private TextMeshProUGUI text;

		private List<LogbookButton> buttons = new List<LogbookButton>();
		private GameObject addonObject;
		
		public LogbookViewItemChoice() : base() {}

		public override void SetData(LogbookView VIEW, LogbookData DATA)
		{
			base.SetData(VIEW, DATA);
			text.fontSize = Game.viewScaleCorrection * 8f;

			// A story owner has no location of its own, so its Location is used; owner stays null
			// when the owner is neither kind.
			var owner = data.owner as Location;
			var story = data.owner as Story;
			if (story != null && owner == null)
			{
				owner = story.Location;
			}
			// Bitwise test, so PartShop can be combined with other page type flags.
			if ((data.type & StoryPageType.PartShop) == StoryPageType.PartShop)
			{
				AddAddon<LogbookPartShopAddon, Explore>(owner as Explore);
			}
			if (data.choices != null)
			{
				UpdateChoices();
				text.gameObject.SetActive(false);
			}
			else if (data.text != null)
			{
				text.gameObject.SetActive(true);
				text.text = data.text;
			}
			// -1 clears any fixed height left by the RemoveChoices tween, so the layout sizes the
			// bubble again.
			bubbleLayout.preferredHeight = -1;
		}

		public void UpdateChoices()
		{
			if (data.choices == null) return;
			// Starts at the number of buttons already spawned, so only new choices are added: with
			// 2 buttons and 4 choices, indices 2 and 3 are spawned.
			for (var i = buttons.Count; i < data.choices.Count; i++)
			{
				AddChoice(data.choices[i]);
			}
		}

		public void AddAddon<T, U>(U data) where T : LogbookAddon<U>
		{
			// Only one addon is kept; later calls do nothing until RemoveAddon runs.
			if (addonObject != null) return;
			var addon = PoolManager.Pools["views"].Spawn(typeof(T).ToString(), addonHolder).GetComponent<T>();
			addonObject = addon.gameObject;
			addon.Data = data;
			addonHolder.gameObject.SetActive(true);
		}

		public void RemoveAddon()
		{
			if (addonObject == null) return;
			PathologicalGames.SpawnPool pool = null;
			PoolManager.Pools.TryGetValue("views", out pool);
			if (pool)
			{
				pool.Despawn(addonObject.transform);
			}
			addonObject = null;
			addonHolder.gameObject.SetActive(false);
		}

		public void AddChoice(StoryChoice DATA)
		{
			var button = PoolManager.Pools["views"].Spawn("LogbookChoiceButton", buttonHolder).GetComponent<LogbookButton>();
			button.OnClick.AddListener(OnChoice);
			button.Data = DATA;
			buttons.Add(button);
		}

		public void RemoveChoices()
		{
			RemoveAddon();
			PathologicalGames.SpawnPool pool = null;
			PoolManager.Pools.TryGetValue("views", out pool);
			// The height is read before the buttons go, so the bubble can be pinned at the old
			// size and tweened down to the rebuilt one.
			var height = buttonHolder.rect.height;
			foreach (var button in buttons)
			{
				button.OnClick.RemoveAllListeners();
				button.Data = null;
				if (pool != null)
				{
					PoolManager.Pools["views"].Despawn(button.transform);
				}
				else
				{
					Destroy(button.gameObject);
				}
			}
			buttons.Clear();
			
			LayoutRebuilder.ForceRebuildLayoutImmediate(layout.transform as RectTransform);
			bubbleLayout.preferredHeight = height;
			bubbleLayout.DOPreferredSize(new Vector2(bubbleLayout.preferredWidth, buttonHolder.rect.height), 0.5f).OnComplete(() =>
			{
				bubbleLayout.preferredHeight = -1;
			});
		}
		
		protected override void ShowAnimate(float DELAY)
		{
			float time = 0.4f;
			float delay = DELAY;
			icon.anchoredPosition = new Vector2(50f, icon.anchoredPosition.y);
			icon.DOAnchorPos(new Vector2(0, icon.anchoredPosition.y), time * 0.6f).SetDelay(delay).SetEase(Ease.OutBack);
			
			// For example, a view 300 wide gives 301, so the padding starts at left -263 and right
			// 301, which pushes the row off to the right; it then eases to left 0 and right 38.
			var coinOffset = Mathf.CeilToInt((view.transform as RectTransform).rect.width) + 1;
			layout.padding = new RectOffset(-coinOffset + 38, coinOffset, 0, 0);
			showTween = DOTween.To(() => layout.padding, R => layout.padding = R, new RectOffset(0, 38, 0, 0), time).SetDelay(delay).SetEase(Ease.OutBack).OnStart(view.OnShowAnimationStart).OnComplete(OnShow);
		}

		public override bool HasChoices { get { return buttons.Count > 0; } }
		public void OnChoice(LogbookButton BUTTON)
		{
			var choice = BUTTON.Data;
			if (choice == null) return;
			// The callback passed to Select runs OnChoice again with the same button; when Select
			// returns false the text is left unchanged.
			var success = choice.Select(() =>
			{
				OnChoice(BUTTON);
			});
			if (!success) return;
			text.gameObject.SetActive(true);
			data.text = choice.look.Text;
			text.text = data.text;
		}

		public override void Destroy()
		{
			if (icon != null)
			{
				icon.DOKill();
			}
			RemoveChoices();
			base.Destroy();
		}
	}
}
