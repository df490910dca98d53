/*
 * UnityEvent that hands a HuntRewardItem to its listeners.
 */
using UnityEngine.Events;

namespace DriftwoodIsland
{
	public class HuntRewardEvent : UnityEvent<HuntRewardItem>
	{
	}
}
