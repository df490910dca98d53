/*
 * Adds no members, so it behaves exactly as ShopCategoryView.
 */
using DriftwoodIsland.Data;
using DriftwoodIsland.Logic;
using UnityEngine;
using UnityEngine.UI;
namespace DriftwoodIsland
{
    public class ResourceShopCategoryView : ShopCategoryView
    {
    }
}
