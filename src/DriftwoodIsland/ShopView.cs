/*
 * The shop dialog keeps one pooled item view per shop item and one tab per category, and shows
 * only the chosen tab. Load rebuilds all the views from ShopManager's items, placing each one in
 * the container of its type's tab. Refresh then turns each view on or off according to IsAvailable
 * and refreshes only the visible ones. Open refreshes before it selects a tab and shows the
 * dialog, so the content is current when it appears.
 */
using System.Collections.Generic;
using DriftwoodIsland.Data;
using DriftwoodIsland.Logic;
using PathologicalGames;
using UnityEngine;
using UnityEngine.UI;

namespace DriftwoodIsland
{
    /// <summary>
    /// The shop dialog: a tab for survivors (people and essence), one for resources and parts and
    /// one for gems; each shop item of the cookbook gets the item view of its type, shown while
    /// it can be bought.
    /// </summary>
    public class ShopView : DialogView
    {
        public Button closeButton;
        public PersonShopCategoryView personCategory;
        [SerializeField]
        private ResourceShopCategoryView resourceCategory;
        [SerializeField]
        private GemShopCategoryView gemCategory;

        /// <summary>
        /// The tab last passed to Select; IsOpen(type) compares against it.
        /// </summary>
        private ShopCategoryView current;
        private Dictionary<ShopItem, ShopItemView> views = new Dictionary<ShopItem, ShopItemView>();

        protected override void Awake()
        {
            base.Awake();
            closeButton.onClick.AddListener(OnBackButtonClick);
            foreach (var category in new ShopCategoryView[] { personCategory, resourceCategory, gemCategory })
            {
                // Each lambda selects the category from its own iteration.
                var tab = category;
                tab.Tab.onClick.AddListener(() => Select(tab));
            }
        }

        private ShopCategoryView Category(ShopItemType type)
        {
            switch (type)
            {
                case ShopItemType.Gem:
                    return gemCategory;
                case ShopItemType.Resource:
                case ShopItemType.Part:
                    return resourceCategory;
                case ShopItemType.Person:
                case ShopItemType.Essence:
                    return personCategory;
            }
            // Any other type has no tab, so Load skips such items and Open falls back to the
            // person tab.
            return null;
        }

        public void Load()
        {
            foreach (var view in views.Values)
            {
                // Old views drop their cost-gain listeners and go back to the pool before the list
                // is rebuilt.
                view.Clear();
                PoolManager.Pools["views"].Despawn(view.transform);
            }
            views.Clear();

            foreach (var shopItem in ShopManager.instance.ShopItems)
            {
                var category = Category(shopItem.Type);
                if (category == null)
                {
                    continue;
                }
                // The prefab name is the type name plus ShopItemView, so a Gem item spawns a
                // GemShopItemView.
                var view = PoolManager.Pools["views"].Spawn(shopItem.Type + "ShopItemView", category.GetContainer(shopItem.Type)).GetComponent<ShopItemView>();
                // Init runs before Item is set, and no view is refreshed until the end of Load.
                view.Init();
                view.Item = shopItem;
                // Adding the same shop item twice would throw, because dictionary keys must be
                // unique.
                views.Add(shopItem, view);
            }
            Refresh();
        }

        public override void Refresh()
        {
            base.Refresh();
            foreach (var pair in views)
            {
                var available = IsAvailable(pair.Key);
                // The active state is written only when it changes.
                if (pair.Value.gameObject.activeSelf != available)
                {
                    pair.Value.gameObject.SetActive(available);
                }
                if (available)
                {
                    pair.Value.Refresh();
                }
            }
        }

        /// <summary>
        /// On sale unless the settings hide it, while its dependency is unlocked, its feature is in
        /// use, and a survivor is still to be had.
        /// </summary>
        private bool IsAvailable(ShopItem shopItem)
        {
            // Items listed in the loader's hide settings are never shown.
            if (Loader.Instance != null && Loader.Instance.settings.shopItemsHide.Contains(shopItem.Id))
            {
                return false;
            }
            if (!string.IsNullOrEmpty(shopItem.Dependency))
            {
                var dependency = Collection.GetObject(shopItem.Dependency);
                // A missing or still locked dependency hides the item.
                if (dependency == null || dependency.IsLocked())
                {
                    return false;
                }
            }

            var costGain = ShopManager.instance.Get(shopItem);
            switch (shopItem.Type)
            {
                case ShopItemType.Part:
                    return Collection.World.UseParts;
                case ShopItemType.Essence:
                case ShopItemType.Person:
                    // Person and essence items show only while the person they give is still
                    // sealed, and an essence item also needs the world to use essence. For
                    // example, a sealed person's essence stays hidden in a world without essence.
                    var person = Collection.GetObject<Person>(costGain.gainId);
                    return person != null && person.IsSealed() && (shopItem.Type == ShopItemType.Person || Collection.World.UseEssence);
            }
            // Gem and resource items show once the checks above pass.
            return true;
        }

        public void Open(ShopItemType type)
        {
            Refresh();
            // A type with no tab opens on the person tab.
            Select(Category(type) ?? personCategory);
            Show();
        }

        private void Select(ShopCategoryView category)
        {
            current = category;
            foreach (var other in new ShopCategoryView[] { personCategory, resourceCategory, gemCategory })
            {
                other.gameObject.SetActive(other == category);
            }
        }

        public bool IsOpen()
        {
            return state == DialogState.OPEN;
        }

        public bool IsOpen(ShopItemType type)
        {
            // Resource and Part share a tab, so asking about either type is true while that tab is
            // open.
            return IsOpen() && current == Category(type);
        }

        public void Close()
        {
            Game.Navigation.Back(gameObject);
        }

        public ShopItemView Get(ShopItem shopItem)
        {
            ShopItemView view = null;
            if (shopItem != null)
            {
                // A null or unknown item gives null.
                views.TryGetValue(shopItem, out view);
            }
            return view;
        }
    }
}
