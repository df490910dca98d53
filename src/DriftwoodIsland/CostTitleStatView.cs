/*
 * A stat view with no behavior of its own beyond the base view.
 */
using UnityEngine;

namespace DriftwoodIsland
{
    public class CostTitleStatView : StatView
    {
        
    }
}
