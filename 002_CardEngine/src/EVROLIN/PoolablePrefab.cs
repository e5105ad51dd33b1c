using EVROLIN.Navigation;
using UnityEngine;

namespace EVROLIN
{
    /// <summary>
    /// Marks an object that can go back to the prefab pools it came from.
    /// </summary>
    public class PoolablePrefab : MonoBehaviour
    {
        public bool IsComingFromPool() => GameManagers.GetManager<PrefabPools>().IsPooled(gameObject);

        public void ReturnToPool()
        {
            var cell = TryGetComponent<NavigationAnchorComponentBase>(out var anchor) ? anchor.CurrentCell : NavigationNode.invalid;
            Debug.Log($"{name} is removed from {cell}");
            GameManagers.GetManager<PrefabPools>().ReturnToPool(gameObject);
        }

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
