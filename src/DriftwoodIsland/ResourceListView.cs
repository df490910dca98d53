/*
 * The bar of the player's items of one group (resources): one ResourceView per unlocked item.
 */
using System.Collections.Generic;
using System.Linq;
using DriftwoodIsland.Data;
using PathologicalGames;
using UnityEngine;

namespace DriftwoodIsland
{
    public class ResourceListView : BasicView
    {
        [SerializeField]
        protected RectTransform container;

        [SerializeField]
        protected string groupId = "resource";

        /// <summary>
        /// Maps each displayed item to its pooled ResourceView, so refreshes reuse views instead of
        /// spawning them again.
        /// </summary>
        protected Dictionary<Item, ResourceView> views = new Dictionary<Item, ResourceView>();

        public void Load()
        {
            Refresh();
        }

        public override void Refresh()
        {
            // A missing group is treated as an empty list, and locked items are left out.
            List<Item> items = (Collection.GetGroup<Item>(groupId, true) ?? new List<Item>()).FindAll(item => !item.IsLocked());

            // The keys are copied to a list because entries are removed from the dictionary inside
            // the loop.
            foreach (Item item in views.Keys.ToList())
            {
                if (!items.Contains(item))
                {
                    views[item].Clear();
                    PoolManager.Pools["views"].Despawn(views[item].transform);
                    views.Remove(item);
                }
            }

            foreach (Item item in items)
            {
                ResourceView view;
                // Views are spawned only for items not shown yet, and every item's view is
                // refreshed.
                if (!views.TryGetValue(item, out view))
                {
                    view = PoolManager.Pools["views"].Spawn("ResourceView", container).GetComponent<ResourceView>();
                    view.transform.localScale = Vector3.one;
                    view.Model = item;
                    views.Add(item, view);
                }
                view.Refresh();
            }
        }

        public void Refresh(Resource resource)
        {
            ResourceView view = GetView(resource);
            if (view != null)
            {
                view.Refresh();
            }
            else
            {
                // An item without a view, such as one just unlocked, triggers a full rebuild that
                // creates its view.
                Refresh();
            }
        }

        public ResourceView GetView(Resource resource)
        {
            ResourceView view = null;
            if (resource != null)
            {
                // Returns null for a null resource or one with no view.
                views.TryGetValue(resource, out view);
            }
            return view;
        }
    }
}
