using EVROLIN.Navigation;
using UnityEngine;

namespace EVROLIN.WorldMap
{
    /// <summary>
    /// The map the battle grid and its props stand in (on the grid's object); props are added to
    /// it at run time.
    /// </summary>
    public class WorldMapComponent : MonoBehaviour
    {
        private void Awake()
        {
            GameManagers.RegisterManager(this);
        }

        private void OnDestroy()
        {
            GameManagers.UnregisterManager(this);
        }

        /// <summary>
        /// Places an instance of the prefab, taken from the prefab pools if fromPool is set.
        /// </summary>
        public GameObject AddPrefabToWorldMap(GameObject prefab, Vector3 position, Quaternion rotation, bool fromPool)
        {
            var instance = fromPool ? GameManagers.GetManager<PrefabPools>().GetFromPool(prefab, true) : Instantiate(prefab);
            instance.transform.SetPositionAndRotation(position, rotation);
            instance.SetActive(true);
            if (instance.TryGetComponent<NavigationAnchorComponentBase>(out var anchor))
            {
                anchor.SetCurrentCell(GetComponent<NavigationGridComponentBase>().FindNodeFromPosition(position));
            }
            Debug.Log($"{prefab.name} is added on {anchor?.CurrentCell}");
            return instance;
        }
    }
}
