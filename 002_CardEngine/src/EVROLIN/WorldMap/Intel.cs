using System;

namespace EVROLIN.WorldMap
{
    /// <summary>
    /// A piece of knowledge about the island: a tile, and the point of interest found there.
    /// </summary>
    [Serializable]
    public class Intel
    {
        public TypedCoordinates<TileCoordinates> intelCoordinates;
        public PoiContentReference contentRef;
    }
}
