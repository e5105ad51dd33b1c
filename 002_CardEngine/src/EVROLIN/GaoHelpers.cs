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

        /// <summary>
        /// As DestroyGao; with immediately, a GameObject no pool made is destroyed at once, not at the end of the frame.
        /// </summary>
        public static void DestroyGao(Component component, bool immediately)
        {
            PrefabPools prefabPools = GameManagers.TryGetManager<PrefabPools>();
            if (immediately && (prefabPools == null || !prefabPools.IsPooled(component.gameObject)))
            {
                Object.DestroyImmediate(component.gameObject);
            }
            else
            {
                DestroyGao(component.gameObject);
            }
        }
    }
}
