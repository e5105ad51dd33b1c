using System;

namespace EVROLIN.WorldMap
{
    /// <summary>
    /// What the island is generated from.
    /// </summary>
    [Serializable]
    public struct WorldMapSeed
    {
        public int IslandSeed;
    }
}
