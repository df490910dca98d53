// Stand-in for PoolManager (PathologicalGames): named pools of reusable view objects. A pool that
// is asked for by name exists (a SpawnPool component on an object of its own, as in a scene).
// Spawn(name) reuses a despawned instance of that prefab or makes a new object carrying the
// component type of that name (UnityEngine.Prefabs.Create).
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames {
    public static class PoolManager {
        public static readonly SpawnPoolsDict Pools = new SpawnPoolsDict();
    }

    public class SpawnPoolsDict : Dictionary<string, SpawnPool> {
        public new SpawnPool this[string poolName] {
            get {
                SpawnPool pool;
                if (TryGetValue(poolName, out pool) && pool) return pool;
                pool = new GameObject(poolName + "Pool").AddComponent<SpawnPool>();
                pool.poolName = poolName;
                base[poolName] = pool;
                return pool;
            }
        }
    }

    public class SpawnPool : MonoBehaviour {
        public string poolName = "";
        private readonly Dictionary<Transform, string> spawned = new Dictionary<Transform, string>(ReferenceEqualityComparer.Instance);
        private readonly Dictionary<string, Stack<Transform>> despawned = new Dictionary<string, Stack<Transform>>();

        // Despawned instances wait, inactive, under the pool's own object.
        public Transform group { get { return transform; } }

        public Transform Spawn(string prefabName) { return Spawn(prefabName, null); }

        public Transform Spawn(string prefabName, Transform parent) {
            Transform instance = Reuse(prefabName, parent);
            if (instance == null) instance = Prefabs.Create(prefabName, parent).transform;
            spawned[instance] = prefabName;
            return instance;
        }

        private Transform Reuse(string key, Transform parent) {
            Stack<Transform> stack;
            if (!despawned.TryGetValue(key, out stack)) return null;
            while (stack.Count > 0) {
                Transform instance = stack.Pop();
                if (!instance) continue;
                instance.SetParent(parent, false);
                instance.gameObject.SetActive(true);
                return instance;
            }
            return null;
        }

        public void Despawn(Transform instance) {
            string key;
            if (ReferenceEquals(instance, null) || !spawned.TryGetValue(instance, out key)) {
                Debug.LogWarning("SpawnPool " + poolName + ": " + (ReferenceEquals(instance, null) ? "null" : instance.name) + " isn't spawned from this pool.");
                return;
            }
            spawned.Remove(instance);
            if (!instance) return;
            instance.gameObject.SetActive(false);
            instance.SetParent(group, false);
            if (!despawned.ContainsKey(key)) despawned[key] = new Stack<Transform>();
            despawned[key].Push(instance);
        }

        public bool IsSpawned(Transform instance) { return !ReferenceEquals(instance, null) && spawned.ContainsKey(instance); }
    }
}
