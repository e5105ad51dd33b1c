using System;
using System.Collections.Generic;
using UnityEngine;

namespace EVROLIN.WorldMap
{
    /// <summary>
    /// The island's terrain: here only the tiles that hold a landmark.
    /// </summary>
    [Serializable]
    public class HeightMap
    {
        [SerializeField] private List<HeightMapCell> landmarks = new List<HeightMapCell>();

        public IEnumerable<HeightMapCell> Landmarks() => landmarks;
    }
}
