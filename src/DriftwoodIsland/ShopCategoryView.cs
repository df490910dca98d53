using DriftwoodIsland.Data;
using UnityEngine;
using UnityEngine.UI;

namespace DriftwoodIsland
{
    /// <summary>
    /// A tab of the shop: its button and the container its item views are spawned in.
    /// </summary>
    public class ShopCategoryView : MonoBehaviour
    {
        public Button Tab;

        [SerializeField]
        protected RectTransform container;

        public virtual RectTransform GetContainer(ShopItemType type)
        {
            return container;
        }
    }
}
