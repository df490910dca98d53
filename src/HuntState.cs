/*
 * Snapshot of hunt timing built from the current time and a start and end time, plus UnityEvent
 * types that carry a state or hunt data. Create stamps the data's HuntCurrent with
 * Hourglass.ProjectedNow, then classifies the moment as None, Waiting, Active or Over, with the
 * time remaining and the matching total span.
 */
using System;

using UnityEngine.Events;
using UnityEngine;

using DriftwoodIsland;
using DriftwoodIsland.Data;
using DriftwoodIsland.Logic;

public class HuntStateEvent : UnityEvent<HuntState> { }
public class HuntDataEvent : UnityEvent<HuntData> { }

public struct HuntState {
	public HuntStateType Type;
	public TimeSpan TimeRemaining;
	public TimeSpan TimeTotal;
	
	public HuntData Data;
	public HuntSettings Settings;
	
	public static HuntState Create(HuntData data, HuntSettings settings, DateTime current, DateTime start, DateTime end, TimeSpan cooldown, TimeSpan duration) {
		HuntState state = new HuntState();
		state.Data = data;
		state.Settings = settings;
		
		if (state.Data != null) {
			state.Data.HuntCurrent = Hourglass.ProjectedNow;
		}
		
		// All comparisons are strict. A current time equal to start or end matches no branch, so
		// Type keeps its default and both spans stay zero. Example: start at hour 2, end at hour 8
		// and current at hour 5 give Active with 3 hours left.
		if (!Hourglass.IsEnforced) {
			state.Type = HuntStateType.None;
		} else if (current < start && current < end) {
			state.Type = HuntStateType.Waiting;
			state.TimeRemaining = start - current;
			state.TimeTotal = cooldown;
		} else if (start < current && current < end) {
			state.Type = HuntStateType.Active;
			state.TimeRemaining = end - current;
			state.TimeTotal = duration;
		} else if (start < current && end < current) {
			state.Type = HuntStateType.Over;
			state.TimeRemaining = TimeSpan.Zero;
			state.TimeTotal = TimeSpan.Zero;
		}
		
		return state;
	}
	
	public static HuntState Offline {
		get {
			return new HuntState() {
				Type = HuntStateType.None,
			};
		}
	}
	
	public override string ToString () {
		return string.Format ("[HuntState: Type:{0}, TimeRemaining: {1} ]", Type.ToString(), TimeRemaining.TotalSeconds);
	}
}
