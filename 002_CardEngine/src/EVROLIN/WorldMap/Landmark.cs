using System.Collections.Generic;
using EVROLIN.GameUI;
using UnityEngine;

namespace EVROLIN.WorldMap
{
    /// <summary>
    /// A place of interest standing on a tile: a pier, a camp, a crystal... It sits on the root of
    /// the landmark's view.
    /// </summary>
    public class Landmark : MonoBehaviour
    {
        public GameObject prefab => gameObject;

        /// <summary>
        /// The parts of the landmark shown on the map.
        /// </summary>
        public IEnumerable<InventoryMapPoiContainer> InventoryMapPoiContainers => prefab.GetComponentsInChildren<InventoryMapPoiContainer>(true);
    }
}
