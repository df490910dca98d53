using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine;
using DriftwoodIsland.Game;
using DriftwoodIsland.Data;
using UnityEngine.Playables;

namespace DriftwoodIsland.Logic
{
    public class ShopManagerEvent : UnityEvent<DriftwoodIsland.Data.CostGain>
    {

    }
}
