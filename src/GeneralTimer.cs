/*
 * Displays a countdown: UpdateTime sets a bar's fill and writes the remaining time as text.
 */
using System;
using DG.Tweening;
using TMPro;
using UnityEngine;
using DriftwoodIsland;
public class GeneralTimer : MonoBehaviour
{
	[Header("Timer Track")]
	[SerializeField]
	private GameObject timerHolder;

	[SerializeField]
	private TextMeshProUGUI timerDescription;

	[SerializeField]
	private TextMeshProUGUI timerTime;

	[SerializeField]
	private RectTransform timerBar;

	private DateTime timeStart;
	private DateTime timeEnd;

	private WaitForSeconds waitSecond = new WaitForSeconds(1);

	public void UpdateTime(TimeSpan span, double duration)
	{
		// Duration is in minutes, and the fill is clamped to 0–1; for example, 15 minutes left of
		// 60 gives 900 / 3600 = 0.25 of the width.
		timerBar.anchorMax = new Vector2(Mathf.Clamp((float)(span.TotalSeconds / (duration*60)), 0, 1), timerBar.anchorMax.y);
		timerTime.text = span.ToString(false,true);


	}
}
