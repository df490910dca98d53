/*
 * Shows a signed change value in a stat view. Subclasses set change and call Refresh, which picks
 * the positive or negative background sprite and color from its sign, formats the value into the
 * stat text, and then runs the base refresh.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DriftwoodIsland
{
	public class ChangableStatView : StatView
	{
		[SerializeField]
		protected Sprite negativeBackgroundSprite = null;
		[SerializeField]
		protected Sprite positiveBackgroundSprite = null;
		protected Sprite currentBackgroundSprite = null;

		protected float change = 0f;

		[SerializeField]
		protected Color negativeColor = Color.white;
		[SerializeField]
		protected Color positiveColor = Color.white;
		protected Color currentColor = Color.white;

		protected string changeStr = string.Empty;

		protected bool isPositive = true;

		public override void Init()
		{
			changeStr = string.Empty;

			base.Init();
		}

		public override void Refresh()
		{
			// Zero counts as positive, so an unchanged stat gets the positive sprite and color.
			isPositive = change >= 0f;

			if (isPositive)
			{
				currentBackgroundSprite = positiveBackgroundSprite;
				currentColor = positiveColor;
			}
			else
			{
				currentBackgroundSprite = negativeBackgroundSprite;
				currentColor = negativeColor;
			}

			if (fullImage.sprite != currentBackgroundSprite)
			{
				fullImage.sprite = currentBackgroundSprite;
			}

			// The show flags come from the base view's fields.
			changeStr = DisplayUtil.ToString(change, 0f, showCurrent, showMax, showSign);

			statText.text = changeStr;

			base.Refresh();
		}
	}
}
