using System.Collections.Generic;
using UnityEngine;

namespace EVROLIN
{
    //--------------------------------------------------------------------------------------------------
    /// <summary>
    /// Instances of prefabs kept for reuse: an instance given back waits, inactive, for the next
    /// request of its prefab.
    /// </summary>
    public class PrefabPools : MonoBehaviour, IPrefabPools
    {
        private readonly Dictionary<GameObject, Stack<GameObject>> pools = new Dictionary<GameObject, Stack<GameObject>>();
        private readonly Dictionary<GameObject, GameObject> prefabOfInstance = new Dictionary<GameObject, GameObject>();

        private void Awake()
        {
            GameManagers.RegisterManager(this);
        }

        private void OnDestroy()
        {
            GameManagers.UnregisterManager(this);
        }

        /// <summary>
        /// An instance of the prefab, active unless inactive is asked (to be placed before it
        /// wakes).
        /// </summary>
        public GameObject GetFromPool(GameObject prefab, bool inactive = false)
        {
            GameObject instance = null;
            if (pools.TryGetValue(prefab, out Stack<GameObject> pool))
            {
                while (instance == null && pool.Count > 0)
                {
                    instance = pool.Pop();
                }
            }
            if (instance == null)
            {
                instance = Instantiate(prefab);
                prefabOfInstance[instance] = prefab;
            }
            instance.SetActive(!inactive);
            return instance;
        }

        public T GetFromPool<T>(T prefab, bool inactive = false) where T : Component
        {
            return GetFromPool(prefab.gameObject, inactive).GetComponent<T>();
        }

        /// <summary>
        /// Whether the instance was made by a pool; only those can be given back.
        /// </summary>
        public bool IsPooled(GameObject instance)
        {
            return prefabOfInstance.ContainsKey(instance);
        }

        public void ReturnToPool(GameObject instance)
        {
            instance.SetActive(false);
            GameObject prefab = prefabOfInstance[instance];
            if (!pools.TryGetValue(prefab, out Stack<GameObject> pool))
            {
                pool = new Stack<GameObject>();
                pools.Add(prefab, pool);
            }
            pool.Push(instance);
        }
    }
}
