using DriftwoodIsland.Data;
using DriftwoodIsland.Logic;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
namespace DriftwoodIsland
{
    public class ResourceShopCategoryView : ShopCategoryView
    {
    }
}
