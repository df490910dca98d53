/*
 * Keeps the story log as pooled entries under content: a separator starts each story, a page with
 * choices becomes a choice entry, and any other page becomes a location entry linked to the one
 * before it. Entries are capped at maxItems, with the oldest removed first. The dialog refuses to
 * close by navigation while any entry still waits for a choice.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PathologicalGames;

namespace DriftwoodIsland
{
	/// <summary>
	/// The log of stories: a separator starts each story, its pages follow as text entries and choice
	/// entries. It opens while a story writes and closes when the story ends.
	/// </summary>
	public class LogbookView : DialogView
	{
		public static LogbookView instance;

		public Texture textureMap;
		[SerializeField] private RectTransform content;
		[SerializeField] private ScrollRect scrollRect;
		[SerializeField] private int maxItems = 50;
		[SerializeField] private float showDelay = 0.15f;

		/// <summary>
		/// Entries in display order, oldest first, matching their sibling order under content.
		/// </summary>
		private List<LogbookViewItem> items = new List<LogbookViewItem>();
		/// <summary>
		/// The newest location entry of the current story, passed to the next location entry; it is
		/// cleared at each story start and when trimmed away.
		/// </summary>
		private LogbookViewItemLocation lastLocation;

		protected override void Awake()
		{
			base.Awake();
			instance = this;
		}

		/// <summary> Starts the log afresh for the loaded game. </summary>
		public void Load()
		{
			foreach (LogbookViewItem item in items) item.Destroy();
			items.Clear();
			lastLocation = null;
		}

		public override void Show()
		{
			// Only a log that isn't open is shown, and only an open one is hidden, so repeated
			// calls do nothing.
			if (state == DialogState.OPEN) return;
			base.Show();
		}

		public override void Hide()
		{
			if (state != DialogState.OPEN) return;
			base.Hide();
		}

		protected override void OnNavigation(GameObject view)
		{
			// Calling Blocked and skipping the base handling keeps the log open while any entry
			// still has choices to make.
			if (view == gameObject && items.Exists(item => item.HasChoices))
			{
				Game.Navigation.Blocked();
				return;
			}
			base.OnNavigation(view);
		}

		public void AddLogStart()
		{
			Add<LogbookViewItemSeparator>(new LogbookData());
			lastLocation = null;
		}

		public void AddPage(StoryPage page)
		{
			LogbookData data = new LogbookData();
			data.owner = page.owner;
			data.type = page.type;
			data.choices = page.choices;
			data.text = page.text;
			data.imageId = page.imageId;
			data.personId = page.personId;
			data.location = page.location;

			if (data.choices != null)
			{
				Add<LogbookViewItemChoice>(data);
				return;
			}

			// The entry is spawned first so it can be linked to the previous location before its
			// data is set.
			LogbookViewItemLocation item = Spawn<LogbookViewItemLocation>();
			item.SetPrevious(lastLocation);
			Add(item, data);
			lastLocation = item;
		}

		public void RemoveChoices()
		{
			foreach (LogbookViewItem item in items)
			{
				LogbookViewItemChoice choice = item as LogbookViewItemChoice;
				if (choice != null && choice.HasChoices) choice.RemoveChoices();
			}
		}

		public void OnShowAnimationStart()
		{
			AudioController.Play("logbook_bubble_show");
			// Scrolls to the bottom, where the newest entry sits.
			if (scrollRect != null) scrollRect.verticalNormalizedPosition = 0f;
		}

		private T Spawn<T>() where T : LogbookViewItem
		{
			return PoolManager.Pools["views"].Spawn(typeof(T).Name, content).GetComponent<T>();
		}

		private void Add<T>(LogbookData data) where T : LogbookViewItem
		{
			Add(Spawn<T>(), data);
		}

		private void Add(LogbookViewItem item, LogbookData data)
		{
			item.transform.SetAsLastSibling();
			item.SetData(this, data);
			item.Show(showDelay);
			items.Add(item);

			// For example, with maxItems 50 the 51st entry removes the first. If that one was
			// lastLocation, the link is dropped so the next entry won't point at a despawned one.
			while (items.Count > maxItems)
			{
				if (items[0] == lastLocation) lastLocation = null;
				items[0].Destroy();
				items.RemoveAt(0);
			}
		}
	}
}
