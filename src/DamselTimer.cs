/*
 * Drives a UI widget that shows the damsel visit status from DamselManager with a description
 * label, a time label and a fill bar on a track. Two paths update it. OnEnable, also reachable
 * through ShowCondition, handles the cases where no visit is counting down. OnStateChange,
 * subscribed in Start, handles running visits and completion. Both read DamselManager.instance, so
 * it must exist before this widget is enabled or started.
 */
using DriftwoodIsland.Data;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DriftwoodIsland;

public class DamselTimer : MonoBehaviour
{
	[SerializeField]
	private TextMeshProUGUI textDescription;

	[SerializeField]
	private TextMeshProUGUI textTime;

	[SerializeField]
	private Image bar;

	/// <summary>
	/// The fill image: its anchorMax.x is set to the remaining fraction, so it shrinks as time
	/// passes.
	/// </summary>
	[SerializeField]
	private Image fullBar;

	[SerializeField]
	private RectTransform track;

	private bool showNow;

	private void Start()
	{
		// Start runs once per component, so the listener is added once even if the object is
		// toggled later.
		DamselManager.onStateChange.AddListener(OnStateChange);
	}

	public void ShowCondition()
	{
		// Reruns the enable-time check on demand without toggling the object.
		OnEnable();
	}

	private void OnEnable()
	{
		// A started, uncompleted visit with a non-None state is left to OnStateChange.
		if (DamselManager.instance.HasStarted() && !DamselManager.instance.IsCompleted() && DamselManager.instance.GetCurrentState() != DamselStateType.None)
		{
			return;
		}
		bool shownCastle = DamselManager.instance.ShownCastle();
		if (shownCastle && !DamselManager.instance.IsCompleted())
		{
			bar.gameObject.SetActive(false);
			textDescription.gameObject.SetActive(true);
			track.gameObject.SetActive(true);
			textDescription.text = string.Format(Localization.Get(644), Localization.Get(Collection.GetObject<Explore>("explore_valley").DescriptionInfo.TitleId));
			if (DamselManager.instance.GetCurrentState() == DamselStateType.None && DamselManager.instance.HasStarted())
			{
				// A started visit with no current state replaces the formatted valley text with
				// message 677.
				textDescription.text = Localization.Get(677);
			}
		}
		else
		{
			// Each element is deactivated only when it is active, so repeated calls leave inactive
			// objects untouched.
			if (bar.gameObject.activeSelf)
			{
				bar.gameObject.SetActive(false);
			}
			if (textDescription.gameObject.activeSelf)
			{
				textDescription.gameObject.SetActive(false);
			}
			if (track.gameObject.activeSelf)
			{
				track.gameObject.SetActive(false);
			}
		}
	}

	private void OnStateChange(DamselState state)
	{
		// Completion hides the whole widget whatever the state type.
		if (state.Data.isCompleted)
		{
			if (gameObject.activeSelf)
			{
				gameObject.SetActive(false);
			}
			return;
		}
		// Until the manager reports teased, state changes that are not completions leave the
		// widget as it is.
		if (!DamselManager.instance.IsTeased())
		{
			return;
		}
		if (state.Type == DamselStateType.None)
		{
			if (DamselManager.instance.HasStarted())
			{
				if (!gameObject.activeSelf)
				{
					gameObject.SetActive(true);
				}
				if (bar.gameObject.activeSelf)
				{
					bar.gameObject.SetActive(false);
				}
				if (!textDescription.gameObject.activeSelf)
				{
					textDescription.gameObject.SetActive(true);
				}
				if (!track.gameObject.activeSelf)
				{
					track.gameObject.SetActive(true);
				}
				textDescription.text = Localization.Get(677);
			}
			return;
		}
		if (state.Type != DamselStateType.None)
		{
			if (!gameObject.activeSelf)
			{
				gameObject.SetActive(true);
			}
			if (!bar.gameObject.activeSelf)
			{
				bar.gameObject.SetActive(true);
			}
			if (!track.gameObject.activeSelf)
			{
				track.gameObject.SetActive(true);
			}
			if (!textDescription.gameObject.activeSelf)
			{
				textDescription.gameObject.SetActive(true);
			}
		}
		if (state.Type == DamselStateType.Active)
		{
			// Remaining is start plus duration minus projected now. For example, a duration of 600
			// s with 150 s left gives anchorMax.x 0.25, and a negative remaining clamps to 0.
			TimeSpan remaining = DamselManager.instance.GetStart() + state.Settings.Visit.Duration - Hourglass.ProjectedNow;
			TimeSpan duration = state.Settings.Visit.Duration;
			fullBar.rectTransform.anchorMax = new Vector2(Mathf.Clamp01((float)(remaining.TotalSeconds / duration.TotalSeconds)), fullBar.rectTransform.anchorMax.y);
			textTime.text = DisplayUtil.ToString(remaining, true, true, true);
			textDescription.text = Localization.Get(578);
		}
		else if (state.Type == DamselStateType.Waiting)
		{
			// Waiting counts down to start plus delay, and the bar fraction divides by delay minus
			// duration before clamping to 0..1.
			TimeSpan remaining = DamselManager.instance.GetStart() + state.Settings.Visit.Delay - Hourglass.ProjectedNow;
			TimeSpan delay = state.Settings.Visit.Delay;
			TimeSpan duration = state.Settings.Visit.Duration;
			fullBar.rectTransform.anchorMax = new Vector2(Mathf.Clamp01((float)(remaining.TotalSeconds / (delay - duration).TotalSeconds)), fullBar.rectTransform.anchorMax.y);
			textTime.text = DisplayUtil.ToString(remaining, true, true, true);
			textDescription.text = Localization.Get(577);
		}
		// Moving the widget to the last sibling makes it draw above its siblings in the parent.
		transform.SetAsLastSibling();
	}
}
