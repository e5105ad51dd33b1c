namespace EVROLIN.WorldMap
{
    /// <summary>
    /// Marks coordinates on the grid of sectors (squares of tiles).
    /// </summary>
    public struct SectorCoordinates
    {
    }
}
