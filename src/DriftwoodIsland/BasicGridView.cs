/*
 * A grid of totalItems views of one type: Refresh spawns or gives back views from the views pool
 * until items holds that many.
 */
using System.Collections.Generic;
using PathologicalGames;
using UnityEngine;
using UnityEngine.UI;

namespace DriftwoodIsland
{
    public class BasicGridView<T> : BasicView where T : BasicView
    {
        [SerializeField]
        protected GridLayoutGroup gridLayout;

        protected int totalItems;
        protected List<T> items = new List<T>();

        public override void Refresh()
        {
            while (items.Count > totalItems)
            {
                T item = items[items.Count - 1];
                items.RemoveAt(items.Count - 1);
                item.Clear();
                PoolManager.Pools["views"].Despawn(item.transform);
            }

            while (items.Count < totalItems)
            {
                items.Add(PoolManager.Pools["views"].Spawn(typeof(T).Name, gridLayout.transform).GetComponent<T>());
            }
        }
    }
}
