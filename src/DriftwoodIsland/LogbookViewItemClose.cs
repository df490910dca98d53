/*
 * Shows a closing logbook entry that skips animation and reports itself shown at once; a click
 * plays a sound and hides the logbook view.
 */
using UnityEngine;
using TMPro;

namespace DriftwoodIsland
{
	public class LogbookViewItemClose : LogbookViewItem
	{
		[SerializeField] private TextMeshProUGUI textHolder;
		
		private FontReplace replace;

		public LogbookViewItemClose() : base() {}

		protected override void Awake()
		{
			base.Awake();
			replace = textHolder.GetComponent<FontReplace>();
			if (replace != null)
			{
				// FontReplace calls SetText back, which writes the holder's current text onto
				// itself again.
				replace.callback = SetText;
			}
		}
		
		protected override void ShowAnimate(float DELAY)
		{
			OnShow();
			SetText();
		}

		public string Text { private get { return textHolder.text; } set { textHolder.text = value; } }

		private void SetText()
		{
			textHolder.text = Text;
		}

		public void OnClick()
		{
			AudioController.Play("button_click");
			view.Hide();
		}

		public override void Destroy()
		{
			base.Destroy();
		}
	}
}
