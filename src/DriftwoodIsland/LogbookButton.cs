/*
 * A logbook choice button. Setting a choice shows its text and disables the button for a disabled
 * choice, and a click plays a sound and hands this button to the OnClick listeners.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;

namespace DriftwoodIsland
{
	/// <summary> A choice button of the logbook ("LogbookChoiceButton" in the views pool). </summary>
	public class LogbookButton : MonoBehaviour
	{
		public class ClickEvent : UnityEvent<LogbookButton> {}

		[SerializeField] private Button button;
		[SerializeField] private TextMeshProUGUI text;

		public ClickEvent OnClick = new ClickEvent();
		private StoryChoice data;

		public StoryChoice Data
		{
			get { return data; }
			set
			{
				data = value;
				// A null choice keeps the previous text and interactable state.
				if (data == null) return;
				text.text = data.look.RefinedText;
				button.interactable = data.look.Type != ChoiceType.Disabled;
			}
		}

		private void Awake()
		{
			button.onClick.AddListener(Click);
		}

		public void Click()
		{
			AudioController.Play("button_click");
			OnClick.Invoke(this);
		}
	}
}
