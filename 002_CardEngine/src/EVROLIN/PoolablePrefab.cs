using UnityEngine;

namespace EVROLIN
{
    /// <summary>
    /// Finds the prefab an object was made from.
    /// </summary>
    public static class PoolablePrefab
    {
        /// <summary>
        /// The prefab a pool made the instance from; an object no pool made is its own original.
        /// </summary>
        public static GameObject GetOriginalPrefab(GameObject instance)
        {
            PrefabPools prefabPools = GameManagers.TryGetManager<PrefabPools>();
            return prefabPools != null && prefabPools.IsPooled(instance) ? prefabPools.GetOriginalPrefab(instance) : instance;
        }
    }
}
