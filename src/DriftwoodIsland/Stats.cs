/*
 * A list of stat views under one container: Add spawns a view of the given type from the views
 * pool, Remove and Clear give them back.
 */
using System.Collections.Generic;
using PathologicalGames;
using UnityEngine;

namespace DriftwoodIsland
{
    public class Stats
    {
        private readonly RectTransform container;
        private readonly List<StatView> views = new List<StatView>();

        public Stats(RectTransform container)
        {
            this.container = container;
        }

        public int Count { get { return views.Count; } }

        public T Add<T>() where T : StatView
        {
            T view = PoolManager.Pools["views"].Spawn(typeof(T).Name, container).GetComponent<T>();
            view.transform.localScale = Vector3.one;
            view.Init();
            views.Add(view);
            return view;
        }

        public T Get<T>(int index) where T : StatView
        {
            return views[index] as T;
        }

        public void Remove(int index)
        {
            StatView view = views[index];
            views.RemoveAt(index);
            view.Clear();
            PoolManager.Pools["views"].Despawn(view.transform);
        }

        public void Clear()
        {
            while (views.Count > 0)
            {
                Remove(views.Count - 1);
            }
        }
    }
}
