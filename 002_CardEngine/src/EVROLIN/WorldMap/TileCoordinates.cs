namespace EVROLIN.WorldMap
{
    /// <summary>
    /// Marks coordinates on the grid of tiles (one tile is one cell of the world map's navigation grid).
    /// </summary>
    public struct TileCoordinates
    {
    }
}
