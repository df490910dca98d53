/*
 * Base class that compares a live event's start and end with the game clock to get a state, and
 * runs a hook whenever that state changes. Subclasses override the hooks, the conditions and the
 * reset behavior. Both Load overloads end by calling SwitchState with a freshly computed state.
 */
using System;
using System.Collections.Generic;

using DriftwoodIsland;
using DriftwoodIsland.Data;
using DriftwoodIsland.Logic;

[Serializable]
public class LiveEventTrigger
{
	public string name;

	protected LiveEvent liveEvent;

	protected string reset = string.Empty;

	public LiveEvent LiveEvent
	{
		get
		{
			return liveEvent;
		}
	}

	public virtual void OnEventWaiting()
	{
	}

	public virtual void OnEventActive()
	{
	}

	public virtual void OnEventEnded()
	{
	}

	public virtual void OnEventNone()
	{
	}

	/// <summary>
	/// Blacklisting a location also cancels its work.
	/// </summary>
	protected void Blacklist(List<string> ids, bool isBlacklisted)
	{
		foreach(string compId in ids)
		{
			Base comp = Collection.GetObject(compId);
			comp.Blacklist(isBlacklisted);
			Location loc = comp as Location;

			if(isBlacklisted && loc != null)
			{
				Work.Cancel(loc);
			}
		}
	}

	public virtual void Load(LiveEvent liveEvent)
	{
		this.liveEvent = liveEvent;
		SwitchState(GetState());
	}

	public virtual bool IsActive()
	{
		LiveEventState state = GetState();
		// Ended counts as active, so only None and Waiting give false.
		return state == LiveEventState.Active || state == LiveEventState.Ended;
	}

	public virtual bool IsComplete()
	{
		return false;
	}

	public virtual bool HasConditions()
	{
		return true;
	}

	public virtual bool HasFogOfWar()
	{
		return false;
	}

	public virtual void Reward(string id, Base origin) {}

	/// <summary>
	/// An unenforced clock, no event or unmet conditions give None. Before Start is Waiting, from
	/// Start up to but not including End is Active, and after End is Ended. A time exactly equal to
	/// End falls through to None.
	/// </summary>
	public virtual LiveEventState GetState()
	{
		if(!Hourglass.IsEnforced)
		{
			return LiveEventState.None;
		}

		if(liveEvent == null)
		{
			return LiveEventState.None;
		}

		if(!HasConditions())
		{
			return LiveEventState.None;
		}

		if(Hourglass.ProjectedNow < liveEvent.Start)
		{
			return LiveEventState.Waiting;
		}

		if(liveEvent.Start <= Hourglass.ProjectedNow && Hourglass.ProjectedNow < liveEvent.End)
		{
			return LiveEventState.Active;
		}

		if(Hourglass.ProjectedNow > liveEvent.End)
		{
			return LiveEventState.Ended;
		}

		return LiveEventState.None;
	}

	/// <summary>
	/// The event is created and registered under name only on first load. Later loads refresh the
	/// dates and reset value, call OnReset and re-evaluate the state.
	/// </summary>
	public virtual void Load(LiveEventSetting setting)
	{
		if(liveEvent == null)
		{
			liveEvent = new LiveEvent();
			Collection.TryAddLiveEvent(name, liveEvent);
			liveEvent.Name = setting.Name;
			liveEvent.State = LiveEventState.None;
		}

		liveEvent.Start = setting.StartDate;
		liveEvent.End = setting.EndDate;
		reset = setting.Reset;

		OnReset();
		SwitchState(GetState());
	}

	protected virtual void OnReset() {}

	protected virtual void UpdateState() {}

	/// <summary>
	/// UpdateState runs on every call, but a hook runs only on a change, after the new state is
	/// stored.
	/// </summary>
	protected virtual void SwitchState(LiveEventState state)
	{
		bool isSameState = liveEvent.State == state;
		if(isSameState)
		{
			UpdateState();
			return;
		}

		liveEvent.State = state;
		UpdateState();
		switch(state)
		{
		case LiveEventState.None:
			OnEventNone();
			break;
		case LiveEventState.Waiting:
			OnEventWaiting();
			break;
		case LiveEventState.Active:
			OnEventActive();
			break;
		case LiveEventState.Ended:
			OnEventEnded();
			break;
		}
	}
}
