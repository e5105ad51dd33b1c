using System;
using System.Collections.Generic;
using EVROLIN.GameUI;
using UnityEngine;

namespace EVROLIN.WorldMap
{
    /// <summary>
    /// A place of interest standing on a tile: a pier, a camp, a crystal...
    /// </summary>
    [Serializable]
    public class Landmark
    {
        public GameObject prefab;

        /// <summary>
        /// The parts of the landmark shown on the map.
        /// </summary>
        public IEnumerable<InventoryMapPoiContainer> InventoryMapPoiContainers => prefab.GetComponentsInChildren<InventoryMapPoiContainer>(true);
    }
}
