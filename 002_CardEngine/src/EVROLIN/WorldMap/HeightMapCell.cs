using System;

namespace EVROLIN.WorldMap
{
    /// <summary>
    /// A tile of the height map and the landmark on it.
    /// </summary>
    [Serializable]
    public class HeightMapCell
    {
        public TypedCoordinates<TileCoordinates> coordinates;
        public Landmark landmark;
    }
}
