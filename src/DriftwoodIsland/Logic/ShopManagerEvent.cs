/*
 * A Unity event that carries a CostGain to its listeners.
 */
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine;
using DriftwoodIsland.Data;

namespace DriftwoodIsland.Logic
{
    public class ShopManagerEvent : UnityEvent<DriftwoodIsland.Data.CostGain>
    {

    }
}
