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
    }
}
