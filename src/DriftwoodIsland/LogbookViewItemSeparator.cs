/*
 * Shows a separator bar that grows vertically from zero to full scale over 0.1 seconds after the
 * given delay, then reports itself shown.
 */
using UnityEngine;
using DG.Tweening;

namespace DriftwoodIsland
{
	public class LogbookViewItemSeparator : LogbookViewItem
	{
		[SerializeField] private RectTransform imageBar;

		public LogbookViewItemSeparator() : base() {}

		protected override void ShowAnimate(float DELAY)
		{
			float time = 0.1f;
			float delay = DELAY;
			imageBar.localScale = new Vector2(1f, 0f);
			showTween = imageBar.DOScaleY(1f, time).SetDelay(delay).OnComplete(OnShow);
		}
	}
}
