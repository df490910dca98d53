/*
 * Keeps one stack of inactive Poolable objects per pool id, and that id is the Resources path
 * given to Spawn. Spawn takes the most recently pooled live object from that stack or makes a new
 * one, and stamps the id on its Poolable. Despawn, which Poolable.Destroy calls, hides the object
 * and pushes it back under that id.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TinkerIsland.Game.Utils
{
    /// <summary>
    /// Pools of views by prefab name: Spawn reuses a despawned one or instantiates the prefab (from
    /// Resources) under the parent; Despawn deactivates it for the next Spawn.
    /// </summary>
    public static class Pooler
    {
        static Dictionary<string, Stack<Poolable>> pools = new Dictionary<string, Stack<Poolable>>();

        public static T Spawn<T>(string prefab, Transform parent) where T : Component
        {
            Stack<Poolable> pool;
            GameObject go = null;
            if (pools.TryGetValue(prefab, out pool))
            {
                // Objects destroyed while they sat in the pool compare equal to null in Unity, so
                // they are popped and dropped until a live one turns up.
                while (go == null && pool.Count > 0)
                {
                    Poolable pooled = pool.Pop();
                    if (pooled) go = pooled.gameObject;
                }
            }

            if (go == null)
            {
                GameObject template = Resources.Load<GameObject>(prefab);
                // A path with no prefab in Resources gives an empty GameObject named after the
                // path, so a missing prefab does not stop the spawn.
                go = template != null ? Object.Instantiate(template) : new GameObject(prefab);
            }

            go.transform.SetParent(parent, false);
            go.transform.localScale = Vector3.one;
            go.SetActive(true);

            T item = go.GetComponent<T>();
            if (item == null) item = go.AddComponent<T>();

            Poolable poolable = item as Poolable;
            // When T is not itself a Poolable, a Poolable elsewhere on the object still gets the
            // id, so it can return to this pool.
            if (poolable == null) poolable = go.GetComponent<Poolable>();
            if (poolable != null) poolable.poolId = prefab;

            return item;
        }

        public static void Despawn(Poolable item)
        {
            if (!item) return;

            item.gameObject.SetActive(false);
            if (string.IsNullOrEmpty(item.poolId))
            {
                Object.Destroy(item.gameObject);
                return;
            }

            Stack<Poolable> pool;
            if (!pools.TryGetValue(item.poolId, out pool))
            {
                pool = new Stack<Poolable>();
                pools.Add(item.poolId, pool);
            }
            // The Contains check keeps a second Despawn of the same object from pushing it twice,
            // which would let two Spawns hand it out at once.
            if (!pool.Contains(item)) pool.Push(item);
        }
    }
}
