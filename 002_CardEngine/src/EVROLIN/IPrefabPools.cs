using UnityEngine;

namespace EVROLIN
{
    /// <summary>
    /// Instances of prefabs kept for reuse (see PrefabPools).
    /// </summary>
    public interface IPrefabPools
    {
        GameObject GetFromPool(GameObject prefab, bool inactive = false);

        void ReturnToPool(GameObject instance);
    }
}
