/*
 * Adds no members; it inherits everything from ValuePackShopItem.
 */
using UnityEngine;

namespace DriftwoodIsland
{
    public class ValuePackOneShopItem : ValuePackShopItem
    {
    }
}
