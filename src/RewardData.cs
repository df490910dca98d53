/*
 * Paces rewarded ads with a growing delay that is saved as JSON under "rewardData". The pacing
 * constants are set only in Init, which also loads the saved state. NextDelay doubles the wait
 * after each ad, and CanShowAd compares it with the projected clock. TryToReset drops the delay
 * back to zero after a long pause.
 */
using System;
using UnityEngine;
using DriftwoodIsland;
using DriftwoodIsland.Data;

[Serializable]
public class RewardData
{
	public DateTime Time;
	public double ConvertedTime;
	public float Delay;
	private float _startSeconds;
	private float _multiplier;
	private float _scale;
	private float _wait;

	private bool isInitialized;

	public RewardData()
	{

	}
	
	public bool IsInitialized { get { return isInitialized; } }
	
	public void Init()
	{
		_startSeconds = 15;
		_multiplier = 2f;
		_scale = 4;
		_wait = 30 * 60;
		Delay = 0;
		Time = Hourglass.ProjectedNow;
		CleanUp();
		Load();
		isInitialized = true;
	}

	public void UpdateSettings()
	{
	}

	private void CleanUp()
	{
		// Clean up old saves
		Collection.TryRemoveInt("rewards");
	}
	
	public void Save()
	{
		// JsonUtility cannot serialize DateTime, so Time is stored as a Unix timestamp in
		// ConvertedTime and rebuilt on load.
		ConvertedTime = Hourglass.ConvertToUnixTimestamp(Time);
		var json = JsonUtility.ToJson(this);
		Collection.TrySetString("rewardData", json);
	}

	public void Load()
	{
		string json = null;
		if (Collection.TryGetString("rewardData", out json))
		{
			JsonUtility.FromJsonOverwrite(json, this);
			Time = Hourglass.ConvertFromUnixTimestamp(ConvertedTime);
		}
	}
	
	/// <summary>
	/// From 0 the delay goes 15, 30, 60, 120 and 240 seconds, then stays at the cap of 15 × 2^4 =
	/// 240.
	/// </summary>
	public void NextDelay()
	{
		Delay = Delay * _multiplier;
		Delay = Mathf.Min(Delay, _startSeconds * Mathf.Pow(_multiplier, _scale));
		Delay = Mathf.Max(Delay, _startSeconds);
		Time = Hourglass.ProjectedNow;
		Save();
	}

	public bool CanShowAd
	{
		get
		{
			return Time.Add(TimeSpan.FromSeconds(Delay)) <= Hourglass.ProjectedNow;
		}
	}

	public void TryToReset()
	{
		// After 1800 seconds with no new delay step, the delay returns to zero; Reset saves first,
		// so the Init it calls reloads the zeroed state.
		if (Time.Add(TimeSpan.FromSeconds(_wait)) <= Hourglass.ProjectedNow)
		{
			Reset();
		}
	}

	private void Reset()
	{
		Delay = 0;
		Time = Hourglass.ProjectedNow;
		Save();
		Init();
	}

	public string State
	{
		get
		{
			var state = "no ads from supersonic";
			if (AdsManager.instance.IsVideoAvailable)
			{
				var resetSeconds = (int)Time.Add(TimeSpan.FromSeconds(_wait)).Subtract(Hourglass.ProjectedNow).TotalSeconds;
				var resetText = resetSeconds < 0 ? "timer did reset!" : string.Format("timer reset:{0} sec", resetSeconds);
				var adSeconds = (int) Time.Add(TimeSpan.FromSeconds(Delay)).Subtract(Hourglass.ProjectedNow).TotalSeconds;
				var adText = adSeconds < 0 ? "ad ready" : string.Format("next ad:{0} sec", adSeconds);
				state = string.Format("{0}\n{1}", resetText, adText);
			}
			return state;
		}
	}
}
