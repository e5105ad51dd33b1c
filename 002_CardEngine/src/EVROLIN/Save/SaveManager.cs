using System.Collections.Generic;
using UnityEngine;

namespace EVROLIN.Save
{
    /// <summary>
    /// The prefabs a save may name (heroes, weapons), found again by their id.
    /// </summary>
    public class SaveManager : MonoBehaviour
    {
        [SerializeField] private List<PrefabId> registeredPrefabs = new List<PrefabId>();

        public static SaveManager Instance { get; private set; }

        private void Awake()
        {
            Instance = this;
        }

        private void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }

        /// <summary>
        /// The registered prefab with that id, or null when none has it.
        /// </summary>
        public GameObject FindPrefab(string prefabId)
        {
            var prefab = registeredPrefabs.Find(registered => registered.Id == prefabId);
            return prefab != null ? prefab.gameObject : null;
        }
    }
}
