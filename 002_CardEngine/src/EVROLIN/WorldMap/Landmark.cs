using System;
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
    }
}
