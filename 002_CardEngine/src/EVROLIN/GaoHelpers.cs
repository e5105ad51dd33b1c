using UnityEngine;

namespace EVROLIN
{
    //--------------------------------------------------------------------------------------------------
    public static class GaoHelpers
    {
        /// <summary>
        /// Gives a pooled GameObject back to its pool, destroys any other.
        /// </summary>
        public static void DestroyGao(GameObject gameObject)
        {
            PrefabPools prefabPools = GameManagers.TryGetManager<PrefabPools>();
            if (prefabPools != null && prefabPools.IsPooled(gameObject))
            {
                prefabPools.ReturnToPool(gameObject);
            }
            else
            {
                Object.Destroy(gameObject);
            }
        }

        public static void DestroyGao(Component component)
        {
            DestroyGao(component.gameObject);
        }
    }
}
